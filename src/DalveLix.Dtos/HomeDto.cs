/*
 * Shapes home data as a header URL and title over named groups of ready products, each group
 * carrying its own priority.
 */
using System.Collections.Generic;

namespace DalveLix.Dtos
{
    public class GroupReadyProductDto
    {
        public int Priority { get; set; }
        public string Name { get; set; }
        public ICollection<ReadyProductDto> ReadyProducts { get; set; }
    }

    public class HomeDto
    {
        public string HeaderUrl { get; set; }
        public string Title { get; set; }
        public ICollection<GroupReadyProductDto> GroupReadyProducts { get; set; }
    }
}
