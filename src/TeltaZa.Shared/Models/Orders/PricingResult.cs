/*
 * Price and tax for one material color, both kept as text.
 */
namespace TeltaZa.Shared.Models.Orders;

public class PricingResult
{
	public string? MaterialColor { get; set; }

	public string? Price { get; set; }

	public string? Tax {get; set; }

}
