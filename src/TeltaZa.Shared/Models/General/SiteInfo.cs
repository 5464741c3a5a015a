namespace TeltaZa.Shared.Models.General;

/// <summary>
/// The ordering site an SAP account belongs to.
/// </summary>
public class SiteInfo
{
    public string SiteId { get; set; } = string.Empty;
}
