namespace TeltaZa.Shared.Models.AvailabilitySearch;

/// <summary>
/// The answer to an availability search: the Basics and Classics materials found, each with its
/// stock, and the prices of their styles (per size for Basics, per price group for Classics).
/// </summary>
public class AvailabilityResult
{
    public List<MaterialAvailability> Basics { get; set; } = new();
    public List<MaterialAvailability> Classics { get; set; } = new();
    public List<StylePrice> BasicsPricing { get; set; } = new();
    public List<StylePriceGroup> GroupPricing { get; set; } = new();
}
