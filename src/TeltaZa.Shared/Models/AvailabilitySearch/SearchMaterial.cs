namespace TeltaZa.Shared.Models.AvailabilitySearch;

/// <summary>
/// A material found by the availability search.
/// </summary>
public class SearchMaterial
{
    public string Material { get; set; } = string.Empty;
    public string MaterialDescription { get; set; } = string.Empty;
}
