namespace TeltaZa.Shared.Models.AvailabilitySearch;

/// <summary>
/// A size segment (regular, tall, ...) the availability search can filter on.
/// </summary>
public class SizeSegment
{
    public string Code { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public override string ToString() => Description;
}
