namespace TeltaZa.Shared.Models.Cart;

/// <summary>
/// A problem the server found in a cart.
/// </summary>
public class CartValidationError
{
}
