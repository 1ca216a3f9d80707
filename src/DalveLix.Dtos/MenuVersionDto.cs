/*
 * Wraps a single Guid that stands for one version of the menu.
 */
using System;

namespace DalveLix.Dtos
{
    public class MenuVersionDto
    {
        public Guid Version { get; set; }
    }
}
