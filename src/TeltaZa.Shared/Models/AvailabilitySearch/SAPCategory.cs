namespace TeltaZa.Shared.Models.AvailabilitySearch;

/// <summary>
/// An SAP product category the availability search can filter on.
/// </summary>
public class SAPCategory
{
    public string Code { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public override string ToString() => Description;
}
