/*
 * Holds the availability search's criteria and display switches. A new form starts with Country
 * "US", Renton and Hebron shown, Toronto hidden, core and fashion included, and non-discount
 * prices shown.
 */
namespace TeltaZa.Shared.Models.AvailabilitySearch;

/// <summary>
/// The criteria and display choices of the availability search.
/// </summary>
public class SearchForm
{
    public string? MaterialNumber { get; set; }
    public string? Description { get; set; }
    /// <summary>
    /// Nothing here keeps Color, ColorName and ColorCode in step; each is set separately.
    /// </summary>
    public Color? Color { get; set; }
    public string? ColorName { get; set; }
    public string? ColorCode { get; set; }
    public bool Light { get; set; }
    public bool Dark { get; set; }
    public SAPCategory? SAPCategory { get; set; }
    public SizeSegment? SizeSegment { get; set; }
    public string Country { get; set; } = "US";
    public bool ShowRenton { get; set; } = true;
    public bool ShowHebron { get; set; } = true;
    public bool ShowToronto { get; set; }
    public bool ShowFutures { get; set; }
    public bool IncludeCore { get; set; } = true;
    public bool IncludeFashion { get; set; } = true;
    public bool ExpandPriceRows { get; set; }
    public bool ShowDiscount { get; set; }
    public bool ShowNonDiscount { get; set; } = true;
    public bool ShowTotalRows { get; set; }
    /// <summary>
    /// Grouping, totals and futures all start off.
    /// </summary>
    public bool GroupByPlant { get; set; }
    public bool GroupByStatus { get; set; }
}
