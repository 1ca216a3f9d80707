/*
 * Holds user registration data and delivery addresses. AsTakeAway marks an address as take-away by
 * setting its Id to -1.
 */
namespace DalveLix.Dtos
{
    public class ClientUserDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Phone { get; set; }
        public string Mail { get; set; }
        public string Password { get; set; }
    }

    public class AddressDto
    {
        public int Id { get; set; }
        public string Street { get; set; }
        public string Ring { get; set; }

        public AddressDto AsTakeAway()
        {
            // The method changes this instance and returns it, so it can be chained after new, as
            // in new AddressDto().AsTakeAway().
            Id = -1;
            return this;
        }
    }
}
