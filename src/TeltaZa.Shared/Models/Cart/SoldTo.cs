namespace TeltaZa.Shared.Models.Cart;

/// <summary>
/// A sold-to (main) account an extranet account may order for.
/// </summary>
public class SoldTo
{
    public string SoldToNumber { get; set; } = string.Empty;
}
