/*
 * Carries a menu as two separate flat lists, one of categories and one of products.
 */
using System.Collections.Generic;

namespace DalveLix.Dtos
{
    public class MenuDto
    {
        public List<CategoryDto> Categories { get; set; }
        public List<ProductDto> Products { get; set; }
    }
}
