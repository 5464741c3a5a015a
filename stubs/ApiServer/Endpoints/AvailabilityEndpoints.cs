// Stand-in backend, the availability search (/ao): the filter lists (each led by a neutral "All"
// entry, which the page preselects) and the search itself, computed from the catalogue's
// materials, their stock per plant and size, and their prices in the sales org asked for.
using ApiServer.Store;
using TeltaZa.Shared.Models.AvailabilitySearch;

namespace ApiServer.Endpoints;

public static class AvailabilityEndpoints
{
    public static void Map(WebApplication app)
    {
        app.MapGet("/api/ao/Colors", (CatalogStore catalog) =>
            Results.Ok(catalog.BaseColors.Prepend(new Color { Name = "All" })));
        app.MapGet("/api/ao/SAPCategories", (CatalogStore catalog) =>
            Results.Ok(catalog.SAPCategories.Prepend(new SAPCategory { Description = "All" })));
        app.MapGet("/api/ao/SizeSegments", (CatalogStore catalog) =>
            Results.Ok(catalog.SizeSegments.Prepend(new SizeSegment { Description = "All" })));

        app.MapPost("/api/ao/Availability", (SearchForm form, HttpContext context, CatalogStore catalog) =>
            context.CurrentUser() is null ? Results.Unauthorized() : Results.Ok(Search(catalog, form)));
    }

    private static AvailabilityResult Search(CatalogStore catalog, SearchForm form)
    {
        // The same rule as the page's tables: Canada, or Toronto stock shown, prices in 1010 (CAD).
        var salesOrg = form.Country != "US" || form.ShowToronto ? "1010" : "0010";
        static bool Like(string value, string? term) => string.IsNullOrWhiteSpace(term) || value.Contains(term.Trim(), StringComparison.OrdinalIgnoreCase);
        static bool Is(string value, string? code) => string.IsNullOrEmpty(code) || value == code;

        var materials = catalog.Materials().Where(m =>
            Like(m.Material, form.MaterialNumber) && Like(m.Style.Name, form.Description)
            && Is(m.Color.BaseColor, form.Color?.Code) && Like(m.Color.Name, form.ColorName) && Like(m.Color.Code, form.ColorCode)
            && (form.Light == form.Dark || (form.Light ? "L" : "D") == m.Color.Shade)
            && Is(m.Style.SAPCategory, form.SAPCategory?.Code) && Is(m.Style.SizeSegment, form.SizeSegment?.Code)
            && (m.Style.Core ? form.IncludeCore : form.IncludeFashion))
            .OrderBy(m => m.Material).ToList();

        var result = new AvailabilityResult();
        foreach (var m in materials)
        {
            var stock = catalog.Plants.Keys.SelectMany(plant => catalog.Stock(m.Material, plant))
                .Where(s => s.AvailableQty > 0 && (form.ShowFutures || s.AvailableDate <= DateTime.Today)).ToList();
            (m.Style.IsBasics ? result.Basics : result.Classics).Add(new MaterialAvailability
            {
                Material = new SearchMaterial { Material = m.Material, MaterialDescription = m.Style.Name },
                SizeGrid = m.Sizes.Select(size => new SizeGrid { MaterialGridCode = m.Style.StyleNumber, Size = size, Sequence = m.Style.Sizes.IndexOf(size) }).ToList(),
                Stock = stock,
            });
        }

        // Prices of each style found: list prices, discounted (sale, else list) prices, or both.
        var kinds = new[] { (Discounted: false, Shown: form.ShowNonDiscount), (Discounted: true, Shown: form.ShowDiscount) }.Where(k => k.Shown).ToList();
        decimal? PriceOf(CatalogPriceGroup g, bool discounted) =>
            (discounted ? g.Sale?.GetValueOrDefault(salesOrg) : null) ?? (g.List.TryGetValue(salesOrg, out var p) ? p : null);
        foreach (var m in materials.Where(m => m.Style.IsBasics).DistinctBy(m => m.Material[..8]))
            foreach (var size in m.Sizes)
                foreach (var kind in kinds)
                    if (m.Style.Group(size) is { } g && PriceOf(g, kind.Discounted) is { } price)
                        result.BasicsPricing.Add(new StylePrice { Style = m.Material[..8], Size = size, Price = price, Discounted = kind.Discounted });
        foreach (var style in materials.Where(m => !m.Style.IsBasics).Select(m => m.Style).Distinct())
            foreach (var g in style.PriceGroups)
                foreach (var kind in kinds)
                    if (PriceOf(g, kind.Discounted) is { } price)
                        // Expanded pricing gives each size its own row; else one row spans the group.
                        result.GroupPricing.AddRange(form.ExpandPriceRows
                            ? g.Sizes.Select(size => new StylePriceGroup { Style = style.StyleNumber, Sizes = new() { size }, Price = price, Discounted = kind.Discounted })
                            : new[] { new StylePriceGroup { Style = style.StyleNumber, Sizes = g.Sizes, Price = price, Discounted = kind.Discounted } });
        return result;
    }
}
