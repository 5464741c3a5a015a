namespace TeltaZa.Shared.Models.Cart;

/// <summary>
/// Answer of the payment service's token calls: a sign-on token or a payment request id.
/// </summary>
public class SSOResp
{
    public string token { get; set; } = string.Empty;
    public string requestid { get; set; } = string.Empty;
}
