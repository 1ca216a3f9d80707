/*
 * Holds the three display strings for the order recap screen.
 */
namespace DalveLix.ModelBinders.Binders
{
    public class OrderRecapDto
    {
        public string Address { get; set; }
        public string Time { get; set; }
        public string Payment { get; set; }
    }
}
