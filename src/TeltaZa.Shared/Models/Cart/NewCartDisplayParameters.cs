namespace TeltaZa.Shared.Models.Cart;

/// <summary>
/// Query of the request for a new, unsaved cart display of a style and color with logos.
/// </summary>
public class NewCartDisplayParameters
{
    public int AccountID { get; set; }
    public decimal CartID { get; set; }
    public string SiteID { get; set; } = string.Empty;
    public string Style { get; set; } = string.Empty;
    public string ColorCode { get; set; } = string.Empty;
    /// <summary>The logos as serialized LineLogo list, or empty.</summary>
    public string Logo { get; set; } = string.Empty;
}
