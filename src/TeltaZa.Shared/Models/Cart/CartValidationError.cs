namespace TeltaZa.Shared.Models.Cart;

/// <summary>
/// A problem the server found in a cart, for one of its displays.
/// </summary>
public class CartValidationError
{
    public int CartDisplayID { get; set; }
    public string Message { get; set; } = string.Empty;
}
