/*
 * Product and variation data: keys, names, double prices, image URLs, a category Id and a
 * product's variation groups.
 */
using System.Collections.Generic;

namespace DalveLix.Dtos
{
    public class ProductDto
    {
        public string Key { get; set; }
        public string Name { get; set; }
        public double Price { get; set; }
        public string ImageUrl { get; set; }
        public string ThumbnailUrl { get; set; }
        public int CategoryId { get; set; }
        public ICollection<VariationGroupDto> VariationGroups { get; set; }
    }

    public class VariationDto
    {
        public int Id { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }
        public double Price { get; set; }
        public string ImageUrl { get; set; }
    }
}
