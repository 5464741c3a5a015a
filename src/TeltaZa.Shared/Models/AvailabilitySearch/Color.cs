namespace TeltaZa.Shared.Models.AvailabilitySearch;

/// <summary>
/// A base color the availability search can filter on.
/// </summary>
public class Color
{
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public override string ToString() => Name;
}
