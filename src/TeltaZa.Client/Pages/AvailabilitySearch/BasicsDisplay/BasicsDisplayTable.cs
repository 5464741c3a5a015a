/*
 * Prices a Basics material's availability table size by size, using the style prices whose Style
 * equals the material's first eight characters.
 */
using Microsoft.AspNetCore.Components.Rendering;
using TeltaZa.Shared.Models.AvailabilitySearch;

namespace TeltaZa.Client.Pages.AvailabilitySearch.BasicsDisplay;

/// <summary>
/// A Basics material's availability table, priced size by size.
/// </summary>
public class BasicsDisplayTable : AvailabilityTable<StylePrice>
{
    /// <summary>
    /// False sorts before true, so the list-price column comes before the discounted one.
    /// </summary>
    protected override IEnumerable<bool> PriceKinds() =>
        StylePricing.Where(p => p.Style == Style).Select(p => p.Discounted).Distinct().Order();

    protected override void AddPriceCell(RenderTreeBuilder builder, string size, bool discounted)
    {
        // Every size gets its own cell, and where no price matches, the cell is left blank.
        var price = StylePricing.FirstOrDefault(p => p.Style == Style && p.Size == size && p.Discounted == discounted);
        builder.OpenElement(0, "td");
        builder.AddContent(1, price is null ? "" : FormatPrice(price.Price));
        builder.CloseElement();
    }
}
