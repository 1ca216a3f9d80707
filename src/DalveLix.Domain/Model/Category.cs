/*
 * Plain data holder for a category's id, key, name, image URL and description.
 */
namespace DalveLix.Domain.Model
{
    public class Category
    {
        public int Id { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public string Description { get; set; }
    }
}
