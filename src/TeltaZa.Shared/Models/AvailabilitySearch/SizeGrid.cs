namespace TeltaZa.Shared.Models.AvailabilitySearch;

/// <summary>
/// One size of a material size grid, in display order.
/// </summary>
public class SizeGrid
{
    public string MaterialGridCode { get; set; } = string.Empty;
    public string Size { get; set; } = string.Empty;
    public int Sequence { get; set; }
}
