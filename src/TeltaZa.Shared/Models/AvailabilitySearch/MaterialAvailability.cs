using TeltaZa.Shared.Models.Cart;

namespace TeltaZa.Shared.Models.AvailabilitySearch;

/// <summary>
/// One material of an availability search: its sizes in display order and its stock rows per
/// plant and size (on hand today, and incoming stock at its date when futures are asked for).
/// </summary>
public class MaterialAvailability
{
    public SearchMaterial Material { get; set; } = new();
    public List<SizeGrid> SizeGrid { get; set; } = new();
    public List<OrderedAvailItem> Stock { get; set; } = new();
}
