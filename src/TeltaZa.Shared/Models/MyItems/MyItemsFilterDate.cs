namespace TeltaZa.Shared.Models.MyItems;

/// <summary>
/// Purchase date filter of the previously bought items list.
/// </summary>
public enum MyItemsFilterDate
{
    All
}
