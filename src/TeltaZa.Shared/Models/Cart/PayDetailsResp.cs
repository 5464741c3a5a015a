namespace TeltaZa.Shared.Models.Cart;

/// <summary>
/// Answer of the payment service's verify call; status "Y" means paid.
/// </summary>
public class PayDetailsResp
{
    public string status { get; set; } = string.Empty;
}
