/*
 * Holds one list of FilterOption for each filter group, such as brands, colors, fits and seasons.
 * None of the lists has an initializer, so each one is null until a caller or deserializer fills
 * it.
 */
using System.Collections.Generic;

namespace TeltaZa.Shared.Models.Filter
{
    public class FilterOptions
    {
        public List<FilterOption> FanShop { get; set; }

        public List<FilterOption> Brands { get; set; }

        public List<FilterOption> InventoryTypes { get; set; }

        public List<FilterOption> Styles { get; set; }

        public List<FilterOption> Colors { get; set; }

        public List<FilterOption> SizeSegment { get; set; }

        public List<FilterOption> Occasions { get; set; }

        public List<FilterOption> Fits { get; set; }

        public List<FilterOption> Fabrics { get; set; }

        public List<FilterOption> Features { get; set; }

        public List<FilterOption> Seasons { get; set; }

        public List<FilterOption> Climates { get; set; }
    }
}
