/*
 * Names a group of variations, flagging whether several may be picked and whether a pick is
 * required.
 */
using System.Collections.Generic;

namespace DalveLix.Dtos
{
    public class VariationGroupDto
    {
        public string Name { get; set; }

        public bool AllowMultipleSelection { get; set; }

        public bool IsMandatory { get; set; }

        public ICollection<VariationDto> Variations { get; set; }
    }
}
