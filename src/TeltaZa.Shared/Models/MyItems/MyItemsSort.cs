namespace TeltaZa.Shared.Models.MyItems;

/// <summary>
/// Order of the previously bought items list; LastDesc puts the latest purchase first.
/// </summary>
public enum MyItemsSort
{
    LastDesc
}
