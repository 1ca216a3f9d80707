/*
 * Describes a ready product by key, thumbnail URL, name and priority, with the keys of its preset
 * variations.
 */
using System.Collections.Generic;

namespace DalveLix.Dtos
{
    public class ReadyProductDto
    {
        public string ProductKey { get; set; }
        public string ThumbnailUrl { get; set; }
        public string Name { get; set; }
        public int Priority { get; set; }
        public ICollection<string> VariationKeys { get; set; }
    }
}
