using TeltaZa.Shared.Models.Cart;
using TeltaZa.Shared.Models.Products;

namespace TeltaZa.Client.Code;

/// <summary>
/// One product line of an analytics event: style, material (style + color), description, its
/// position in the list, quantity and price.
/// </summary>
public record AnalyticsItem
{
    public string? StyleNumber { get; init; }
    public string? MaterialNumber { get; init; }
    public string? MaterialDescription { get; init; }
    public int? Index { get; init; }
    public int? Quantity { get; init; }
    public decimal? Price { get; init; }

    public static explicit operator AnalyticsItem(ProductDecorationBase product) => new()
    {
        StyleNumber = product.StyleNumber,
        MaterialNumber = product.MaterialNumber,
        MaterialDescription = product.MaterialDescription,
        Price = product.Price
    };

    /// <summary>A cart line: its units and unit price.</summary>
    public static explicit operator AnalyticsItem(CartDisplay cartDisplay) => new()
    {
        StyleNumber = cartDisplay.Material,
        MaterialNumber = cartDisplay.Material + cartDisplay.Color,
        MaterialDescription = cartDisplay.MaterialDescription,
        Quantity = cartDisplay.TotalUnits,
        Price = cartDisplay.Price
    };
}
