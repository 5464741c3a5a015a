/*
 * Order search criteria: search text, optional style text, a period that defaults to the current
 * year with optional start and end dates, excluded status codes, paging and sort settings.
 */
namespace TeltaZa.Shared.Models.Orders;

public class OrderSearchParameters
{
	public string SearchText { get; set; } = string.Empty;
    #pragma warning disable 
    public int AccountId { get; set; }
    #pragma warning restore
    public string? StyleSearchText { get; set; } = string.Empty;
    public SearchPeriod SearchPeriod { get; set; } = SearchPeriod.CurrentYear;
    public DateOnly? StartDate { get; set; }
    public DateOnly? EndDate { get; set; }
    /// <summary>
    /// Starts as an empty array rather than null. PageNumber and RowsPerPage default to zero.
    /// </summary>
    public int[] ExcludedStatuses { get; set; } = Array.Empty<int>();
	public int PageNumber { get; set; }
	public int RowsPerPage { get; set; }
    public string? SortColumn { get; set; }
    public string? SortDirection { get; set; }
}
