/*
 * Async lookups for availability-search data: color, category, size segment and size grid lists,
 * per-style prices and price groups, and a material search driven by a SearchForm.
 */
using TeltaZa.Shared.Models.AvailabilitySearch;

namespace TeltaZa.Shared.Interfaces
{
    public interface IAO2Repository
    {
        Task<List<Color>> GetColorsAsync();
        Task<List<Models.AvailabilitySearch.SAPCategory>> GetSAPCategoriesAsync();
        Task<List<Models.AvailabilitySearch.SizeSegment>> GetSizeSegmentsAsync();
        Task<List<Models.AvailabilitySearch.SizeGrid>> GetSizeGridAsync(string MaterialGridCode);
        Task<List<StylePrice>> GetStylePricing(string Style);
        Task<List<StylePriceGroup>> GetStylePriceGroups(string Style);
        Task<List<SearchMaterial>> SearchMaterialsAsync(SearchForm Form);
    }
}
