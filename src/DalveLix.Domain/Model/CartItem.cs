/*
 * Represents one cart line as a Product plus its chosen variations, and derives from them a price,
 * an identity key and a display text, all left out of JSON.
 */
using System.Collections.Generic;
using System.Linq;
using DalveLix.Dtos;
using Mvb.Core.Base;
using Newtonsoft.Json;

namespace DalveLix.Domain.Model
{
    public class CartItem : MvbBindable
    {
        public CartItem()
        {
            SelectedVariations = new List<VariationDto>();
        }

        public Product Product { get; set; }
        public List<VariationDto> SelectedVariations { get; set; }

        [JsonIgnore]
        public double TotalPrice
        {
            // Adds every variation price to the base product price, with a null list counting as
            // 0; for example, 5.0 with variations 1.0 and 0.5 gives 6.5.
            get { return Product.ProductDto.Price + (SelectedVariations?.Sum(s => s.Price) ?? 0); }
        }

        [JsonIgnore]
        public string Univoque
        {
            get
            {
                // Variation keys are sorted before joining, so the same variations picked in any
                // order give one string; product key P with variation keys B and A yields PAB.
                if (SelectedVariations != null)
                    return string.Format("{0}{1}", Product.ProductDto.Key,
                        string.Join("", SelectedVariations.OrderBy(o => o.Key).Select(s => s.Key)));
                return Product.ProductDto.Key;
            }
        }

        [JsonIgnore]
        public string FullDescription
        {
            get
            {
                if (SelectedVariations != null && SelectedVariations.Any())
                {
                    return string.Format("{0} con {1}", Product.ProductDto.Name,
                        string.Join(", ", SelectedVariations?.Select(s => s.Name)));
                }
                else
                    return string.Format("{0} classico", Product.ProductDto.Name);
            }
        }
    }
}
