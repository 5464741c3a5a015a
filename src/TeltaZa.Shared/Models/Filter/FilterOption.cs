/*
 * Describes one filter choice with tag ids and names; filterOptions nests sub-options, and a new
 * option has no children.
 */
using System.Collections.Generic;

namespace TeltaZa.Shared.Models.Filter
{
    public class FilterOption
    {        
        public int[] TagIDs { get; set; }
        public string Description { get; set; }
        public string[] Tags { get; set; }
        public List<FilterOption> filterOptions { get; set; } = new List<FilterOption>();        
        public int? MenuID { get; set; }
    }
}
