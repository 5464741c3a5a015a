using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TeltaZa.Shared.Models.AvailabilitySearch;

namespace TeltaZa.Client.Pages.AvailabilitySearch;

/// <summary>
/// The availability and price table of one material: a row per size, a column per warehouse shown
/// (stock on hand, then a column per incoming date of that warehouse), an optional total row, and
/// a price column per price kind found (list, discounted) in the sales org's currency. The Basics
/// and Classics tables differ only in how their price cells are laid out.
/// </summary>
public abstract class AvailabilityTable<TPrice> : ComponentBase
{
    private static readonly (string Plant, string Name)[] Plants = { ("0010", "Renton"), ("0020", "Hebron"), ("0040", "Toronto") };

    [Parameter] public MaterialAvailability MaterialData { get; set; } = new();
    [Parameter] public List<TPrice> StylePricing { get; set; } = new();
    [Parameter] public bool ShowRenton { get; set; }
    [Parameter] public bool ShowHebron { get; set; }
    [Parameter] public bool ShowToronto { get; set; }
    [Parameter] public bool ShowTotalRows { get; set; }
    [Parameter] public string SalesOrg { get; set; } = "0010";

    /// <summary>The style the material's prices are kept under (its first 8 characters).</summary>
    protected string Style => MaterialData.Material.Material[..Math.Min(8, MaterialData.Material.Material.Length)];

    protected List<string> Sizes => MaterialData.SizeGrid.OrderBy(s => s.Sequence).Select(s => s.Size).ToList();

    /// <summary>The price kinds (false list, true discounted) this style has prices of.</summary>
    protected abstract IEnumerable<bool> PriceKinds();

    /// <summary>Adds the price cell of a size and price kind (or none where a spanning cell covers it).</summary>
    protected abstract void AddPriceCell(RenderTreeBuilder builder, string size, bool discounted);

    protected static string FormatPrice(decimal price) => price.ToString("0.00");

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var shown = new[] { ShowRenton, ShowHebron, ShowToronto };
        var plants = Plants.Where((p, i) => shown[i]).ToList();
        // A column per shown warehouse for stock on hand, then one per incoming date.
        var columns = plants.Select(p => (p.Plant, Name: p.Name, Date: (DateTime?)null))
            .Concat(MaterialData.Stock
                .Where(s => s.AvailableDate.Date > DateTime.Today && plants.Any(p => p.Plant == s.Plant))
                .Select(s => (Plant: s.Plant!, Date: s.AvailableDate.Date)).Distinct()
                .OrderBy(c => c.Plant).ThenBy(c => c.Date)
                .Select(c => (c.Plant, Name: plants.First(p => p.Plant == c.Plant).Name + " " + c.Date.ToString("MM/dd"), Date: (DateTime?)c.Date)))
            .ToList();
        var kinds = PriceKinds().ToList();
        var currency = SalesOrg == "1010" ? "CAD" : "USD";
        var sizes = Sizes;
        double Qty(string size, (string Plant, string Name, DateTime? Date) c) => MaterialData.Stock
            .Where(s => s.Plant == c.Plant && s.Size == size && (c.Date is null ? s.AvailableDate.Date <= DateTime.Today : s.AvailableDate.Date == c.Date))
            .Sum(s => s.AvailableQty);

        builder.OpenElement(0, "table");
        builder.AddAttribute(1, "class", "table table-sm table-bordered text-center availability-table");
        builder.OpenElement(2, "thead");
        builder.OpenElement(3, "tr");
        builder.OpenElement(4, "th");
        builder.AddAttribute(5, "colspan", 1 + columns.Count + kinds.Count);
        builder.AddAttribute(6, "class", "text-start");
        builder.AddContent(7, MaterialData.Material.Material);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(8, "tr");
        builder.AddMarkupContent(9, "<th>Size</th>");
        foreach (var column in columns)
        {
            builder.OpenElement(10, "th");
            builder.AddContent(11, column.Name);
            builder.CloseElement();
        }
        foreach (var discounted in kinds)
        {
            builder.OpenElement(12, "th");
            builder.AddContent(13, (discounted ? "Discounted" : "Price") + " (" + currency + ")");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(14, "tbody");
        foreach (var size in sizes)
        {
            builder.OpenElement(15, "tr");
            builder.OpenElement(16, "th");
            builder.AddContent(17, size);
            builder.CloseElement();
            foreach (var column in columns)
            {
                builder.OpenElement(18, "td");
                builder.AddContent(19, Qty(size, column));
                builder.CloseElement();
            }
            foreach (var discounted in kinds)
            {
                builder.OpenRegion(20);
                AddPriceCell(builder, size, discounted);
                builder.CloseRegion();
            }
            builder.CloseElement();
        }
        if (ShowTotalRows)
        {
            builder.OpenElement(21, "tr");
            builder.AddAttribute(22, "class", "fw-bold total-row");
            builder.AddMarkupContent(23, "<th>Total</th>");
            foreach (var column in columns)
            {
                builder.OpenElement(24, "td");
                builder.AddContent(25, sizes.Sum(size => Qty(size, column)));
                builder.CloseElement();
            }
            if (kinds.Count > 0)
            {
                builder.OpenElement(26, "td");
                builder.AddAttribute(27, "colspan", kinds.Count);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }
}
