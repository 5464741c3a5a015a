using Microsoft.AspNetCore.Components.Rendering;
using TeltaZa.Shared.Models.AvailabilitySearch;

namespace TeltaZa.Client.Pages.AvailabilitySearch.ClassicsDisplay;

/// <summary>
/// A Classics material's availability table, priced by price group: one price cell spans the
/// group's sizes (one group per size when the search expands pricing).
/// </summary>
public class ClassicsDisplayTable : AvailabilityTable<StylePriceGroup>
{
    protected override IEnumerable<bool> PriceKinds() =>
        StylePricing.Where(p => p.Style == Style).Select(p => p.Discounted).Distinct().Order();

    protected override void AddPriceCell(RenderTreeBuilder builder, string size, bool discounted)
    {
        var group = StylePricing.FirstOrDefault(p => p.Style == Style && p.Discounted == discounted && p.Sizes.Contains(size));
        var sizes = Sizes;
        var groupSizes = group is null ? new List<string> { size } : sizes.Where(group.Sizes.Contains).ToList();
        // The cell is written at the group's first size and spans the rest.
        if (groupSizes[0] != size) return;
        builder.OpenElement(0, "td");
        builder.AddAttribute(1, "rowspan", groupSizes.Count);
        builder.AddAttribute(2, "class", "align-middle");
        builder.AddContent(3, group is null ? "" : FormatPrice(group.Price));
        builder.CloseElement();
    }
}
