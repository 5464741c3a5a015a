namespace TeltaZa.Client.Models;

/// <summary>
/// The body of a cart display's price request.
/// </summary>
public class CartDisplayPricingDTO
{
}
