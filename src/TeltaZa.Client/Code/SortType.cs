namespace TeltaZa.Client.Code;

/// <summary>The order of the product search results (FiltersHeader sets it on SearchState).</summary>
public enum SortType
{
    /// <summary>The search service's own order.</summary>
    Category,
    StyleNameAscending,
    StyleNameDescending,
    PriceAscending,
    PriceDescending
}
