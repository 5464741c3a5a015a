// Stand-in backend, products: the filter options (catalogue tags by section), the product search
// (keywords, tags, price, sale, warehouses, availability, size run, partner styles; priced in the
// caller's sales org, guests get "Login for pricing"), a style's colours for the product page, and
// the image-library assets with their bytes (a generated placeholder: the outside image server is not reached).
using ApiServer.Store;
using TeltaZa.Shared.Models.Filter;
using TeltaZa.Shared.Models.Products;

namespace ApiServer.Endpoints;

public static class ProductEndpoints
{
    /// <summary>The search the products page posts (its property names).</summary>
    public record SearchCriteria(string? Site, string? SiteID, string? Channel, string? Keywords, List<int>? TagIDs, decimal? MinPrice, decimal? MaxPrice, List<string>? Warehouse,
        string? Availability, DateTime? AvailableBy, string? Discount, string? SizeRuns, bool PartnerStylesOnly);

    public static void Map(WebApplication app)
    {
        app.MapGet("/apis/product/tag/filteroptions", (CatalogStore catalog) => Results.Ok(FilterOptions(catalog)));

        app.MapPost("/apis/product/products/search", (SearchCriteria criteria, HttpContext context, CatalogStore catalog) =>
            Results.Ok(Search(catalog, criteria, SalesOrg(context, criteria.Site, criteria.SiteID, criteria.Channel))));

        app.MapGet("/apis/product/ProductDetails/{id}", (string id, string? logo, string? site, string? siteID, string? channel, HttpContext context, CatalogStore catalog) =>
        {
            var style = catalog.FindStyle(id);
            if (style is null) return Results.NotFound();
            var salesOrg = SalesOrg(context, site, siteID, channel);
            return Results.Ok(style.Colors.Select(c => Detail(style, c, Product(catalog, style, c, salesOrg), logo)).ToList());
        });

        app.MapGet("/apis/Product/ProductAssetSearch/{term?}", (string? term, CatalogStore catalog) =>
            Results.Ok(string.IsNullOrWhiteSpace(term) ? new List<ProductAsset>() : catalog.SearchAssets(term.Trim())));

        app.MapGet("/apis/Product/ProductAssets/{style}", (string style, CatalogStore catalog) =>
            Results.Ok(catalog.FindStyle(style) is { } s ? CatalogStore.Assets(s) : new List<ProductAsset>()));

        // The asset's bytes as base64 text, as the client saves them. The image server is outside and
        // not reached from here: the stand-in answers a generated placeholder image for a known asset.
        app.MapGet("/api/product/GetS7AssetBytes/{fileName}/{type:int}", (string fileName, int type, CatalogStore catalog) =>
            catalog.Styles.SelectMany(s => s.Assets).Any(a => a.FileName == fileName)
                ? Results.Text(Convert.ToBase64String(PlaceholderPng.Solid("#D0D4DA", 64, 64)))
                : Results.NotFound());
    }

    /// <summary>The sales org the caller is priced in (their account the sent Site, SiteID and
    /// Channel name, else their first), or null for guests.</summary>
    public static string? SalesOrg(HttpContext context, string? site, string? siteId, string? channel) =>
        context.CurrentUser() is { } user
            ? (user.CustomerAccounts.FirstOrDefault(a => a.Site == site && a.SiteId == siteId && a.Channel == channel) ?? user.CustomerAccounts.FirstOrDefault())?.SalesOrg ?? "0010"
            : null;

    /// <summary>One list per filter section; each tag is an option of its TagClass's section.</summary>
    public static FilterOptions FilterOptions(CatalogStore catalog)
    {
        List<FilterOption> Of(string tagClass) => catalog.Tags.Where(t => t.TagClass == tagClass)
            .Select(t => new FilterOption { TagIDs = new[] { t.TagId }, Tags = new[] { t.Tag }, Description = t.Tag }).ToList();
        return new FilterOptions
        {
            FanShop = new(), Brands = Of("Brands"), InventoryTypes = new(), Styles = Of("Styles"), Colors = Of("Colors"),
            SizeSegment = Of("Gender"), Occasions = Of("Seasons"), Fits = new(), Fabrics = new(), Features = Of("Features"),
            Seasons = Of("Seasons"), Climates = new(),
        };
    }

    /// <summary>
    /// The families matching the search in catalogue order. Tags of one section are alternatives,
    /// sections must all match; the price, sale and availability rules keep or drop each colour,
    /// and a style with no colour left is dropped.
    /// </summary>
    public static List<ProductSearchResultFamily> Search(CatalogStore catalog, SearchCriteria c, string? salesOrg)
    {
        var tagClasses = catalog.Tags.Where(t => c.TagIDs?.Contains(t.TagId) == true).GroupBy(t => t.TagClass).ToList();
        var plants = c.Warehouse is { Count: > 0 } ? c.Warehouse : catalog.Plants.Keys.ToList();
        var sizeRun = int.TryParse(c.SizeRuns, out var run) ? run : 0;
        DateTime? by = c.AvailableBy ?? (c.Availability == "Availabile" ? DateTime.Today
            : c.Availability == "All" || c.Warehouse is { Count: > 0 } || sizeRun > 0 ? DateTime.MaxValue : null);
        var families = new List<ProductSearchResultFamily>();
        foreach (var style in catalog.Search(c.Keywords))
        {
            if (!tagClasses.All(g => g.Any(t => style.TagIds.Contains(t.TagId))) || (c.PartnerStylesOnly && !style.Partner))
                continue;
            var products = style.Colors.Select(color => (color, product: Product(catalog, style, color, salesOrg)))
                .Where(x => c.Discount switch { "Full" => !x.product.HasSalePrice, "Any" => x.product.HasSalePrice, _ => true })
                .Where(x => salesOrg is null || ((c.MinPrice is not >= 0 || x.product.Price >= c.MinPrice) && (c.MaxPrice is not >= 0 || x.product.Price <= c.MaxPrice)))
                .Where(x => by is null || Available(catalog, style, x.color, plants, by.Value, sizeRun))
                .ToList();
            if (products.Count == 0) continue;
            families.Add(new ProductSearchResultFamily
            {
                Products = products.Select(x => x.product).ToList(),
                Colors = products.Select(x => new ProductColor
                {
                    ColorKey = x.color.Code, ColorName = x.color.Name, ColorHex = x.color.Hex.TrimStart('#'),
                    ColorFamily = catalog.BaseColors.FirstOrDefault(b => b.Code == x.color.BaseColor)?.Name ?? x.color.BaseColor,
                }).ToList(),
            });
        }
        return families;
    }

    /// <summary>Stock by the date at the plants: every size at least the size run, or else any size at all.</summary>
    private static bool Available(CatalogStore catalog, CatalogStyle style, CatalogColor color, List<string> plants, DateTime by, int sizeRun)
    {
        var qty = style.Sizes.Select(size => plants.Sum(p => catalog.StockQty(style.MaterialStyle(size) + color.Code, size, p, by))).ToList();
        return sizeRun > 0 ? qty.All(q => q >= sizeRun) : qty.Any(q => q > 0);
    }

    /// <summary>A colour of a style as a search result, priced at its first (smallest) sizes.</summary>
    private static ProductDecorationBase Product(CatalogStore catalog, CatalogStyle style, CatalogColor color, string? salesOrg)
    {
        var material = CatalogStore.MaterialsOf(style, color).First();
        var group = style.PriceGroups.First();
        var list = salesOrg is null ? null : group.List.GetValueOrDefault(salesOrg) as decimal?;
        var sale = salesOrg is not null && group.Sale?.TryGetValue(salesOrg, out var s) == true ? s : (decimal?)null;
        var price = sale ?? list ?? 0;
        return new ProductDecorationBase
        {
            StyleNumber = style.StyleNumber, MaterialNumber = material.Material, MaterialDescription = style.Name,
            ColorCode = color.Code, ColorDescription = color.Name, Image = material.Image,
            Price = price, OriginalPrice = list, HasSalePrice = sale is not null,
            PriceText = salesOrg is null ? "Login for pricing" : price.ToString("F2"),
            IsNew = style.IsNew, DefaultColor = color.IsDefault,
        };
    }

    private static ProductDetail Detail(CatalogStyle style, CatalogColor color, ProductBase p, string? logo) => new()
    {
        StyleNumber = style.StyleNumber, ProductName = style.Name, MaterialDescription = style.Name + ", " + color.Name,
        ProductDescriptionText = style.Description, MaterialNumber = p.MaterialNumber, ColorCode = color.Code, ColorDescription = color.Name,
        Image = p.Image, Price = p.Price, OriginalPrice = p.OriginalPrice, HasSalePrice = p.HasSalePrice, PriceText = p.PriceText,
        IsNew = style.IsNew, DefaultColor = color.IsDefault, Gender = style.Gender, ProductStyleCategory = style.SAPCategory,
        StyleSizeType = style.SizeRun, Logo = logo,
    };
}
