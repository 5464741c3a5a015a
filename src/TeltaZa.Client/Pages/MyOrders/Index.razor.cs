/*
 * Carries the order-search criteria: text and style terms, a period defaulting to the current
 * year, optional dates and excluded tracker statuses.
 */
using BlazorContextMenu;
using TeltaZa.Client.Code;
using TeltaZa.Client.Shared;
using TeltaZa.Client.Shared.Table;
using TeltaZa.Shared.Enums.Orders;
using TeltaZa.Shared.Models.Orders;
using System.Text.Json;
using MyOrderTracker = TeltaZa.Client.Shared.Tracker.MyOrderTracker;

namespace TeltaZa.Client.Pages.MyOrders;

public class SearchForm
{
    public string SearchTerm { get; set; } = string.Empty;
    public string StyleTerm { get; set; } = string.Empty;

    public SearchPeriod SearchPeriod { get; set; } = SearchPeriod.CurrentYear;
    /// <summary>
    /// SearchFormValidation requires StartDate for OnEntryDate, and both dates in order for
    /// BetweenEntryDates.
    /// </summary>
    public DateOnly? StartDate { get; set; }
    public DateOnly? EndDate { get; set; }

    public List<TrackerStatus> ExcludedTrackerStatuses { get; set; } = new();
}
