/*
 * Paging, sorting, search and date-filter options for the item list, with defaults of page 1, size
 * 20 and sort LastDesc. ToQueryString turns some of them into query text.
 */
namespace TeltaZa.Shared.Models.MyItems;
public class MyItemsParameters
{
    private const int maxPageSize = 50;

    public string SAPNumber { get; set; } = string.Empty;
    public int PageNumber { get; set; } = 1;
    private int _pageSize = 20;

    public int AccountID {get; set;}

    public MyItemsSort Sort { get; set; } = MyItemsSort.LastDesc;
    public string Search { get; set; } = string.Empty;

    public int PageSize
    {
        get { return _pageSize; }
        set
        {
            // Sizes above 50 are capped, so setting 80 stores 50; smaller values, including zero,
            // are stored as given.
            _pageSize = value > maxPageSize ? maxPageSize : value;
        }
    }
    public MyItemsFilterDate DateFilter {get; set;}

    public bool useronly {get; set;}

    /// <summary>
    /// SAPNumber and Search are added only when non-empty, while PageNumber, DateFilter and Sort
    /// always are. Enums print by name, and every pair ends with "&amp;". With defaults this gives
    /// "PageNumber=1&amp;DateFilter=…&amp;Sort=LastDesc&amp;".
    /// </summary>
    public string ToQueryString()
    {
        string uri = string.Empty + (string.IsNullOrEmpty(SAPNumber) ? "" : "SAPNumber=" + SAPNumber + "&") +
            $"PageNumber={PageNumber}&" +
            $"DateFilter={DateFilter}&" +
            $"Sort={Sort}&" +
            (string.IsNullOrEmpty(Search) ? "" : "Search=" + Search +"&");
            
        return uri;
    }
}
