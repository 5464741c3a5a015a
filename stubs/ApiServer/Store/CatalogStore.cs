// Part of the stand-in backend: the product catalogue (styles, colours, sizes, prices per sales org,
// stock per plant, tags, image-library assets and the availability-search lists), seeded from
// Data/catalog.json. One instance per host (DI singleton). Image fields hold image names on the
// external image server (ImageServer); the client adds that address itself.
using TeltaZa.Shared;
using TeltaZa.Shared.Models.AvailabilitySearch;
using TeltaZa.Shared.Models.Cart;
using TeltaZa.Shared.Models.Products;
using TeltaZa.Shared.Models.Tags;

namespace ApiServer.Store;

public class CatalogStore
{
    public const string ImageServer = "https://s7d4.scene7.com/is/image/TorteNia/";

    /// <summary>Plant code → warehouse name: 0010 Renton, 0020 Hebron, 0040 Toronto.</summary>
    public Dictionary<string, string> Plants { get; set; } = new();
    public List<Color> BaseColors { get; set; } = new();
    public List<SAPCategory> SAPCategories { get; set; } = new();
    public List<SizeSegment> SizeSegments { get; set; } = new();
    /// <summary>Filter tags; TagClass names the filter section (Brands, Styles, Features, Seasons, Gender, Colors).</summary>
    public List<TETag> Tags { get; set; } = new();
    public List<CatalogStyle> Styles { get; set; } = new();

    public static CatalogStore Load() => SeedFile.Load<CatalogStore>("catalog.json");

    /// <summary>The style of a style number or material number (first 8 characters; Basics match on
    /// the first 7, so MRK01001, MRK01002 and MRK01003 all find MRK01000).</summary>
    public CatalogStyle? FindStyle(string? styleOrMaterial)
    {
        if (string.IsNullOrEmpty(styleOrMaterial) || styleOrMaterial.Length < 8) return null;
        var key = styleOrMaterial[..8].ToUpperInvariant();
        return Styles.FirstOrDefault(s => s.StyleNumber == key)
            ?? (key.IsBasicsStyle() ? Styles.FirstOrDefault(s => s.IsBasics && s.StyleNumber[..7] == key[..7]) : null);
    }

    /// <summary>A material (style + colour code, e.g. MCD10010BLK); for Basics only the sizes of
    /// that size variant (MRK01002WHT → XXXL, 4XL).</summary>
    public CatalogMaterial? FindMaterial(string? material)
    {
        var style = FindStyle(material);
        if (style is null || material!.Length <= 8) return null;
        var color = style.Colors.FirstOrDefault(c => string.Equals(c.Code, material[8..], StringComparison.OrdinalIgnoreCase));
        return color is null ? null : MaterialsOf(style, color).FirstOrDefault(m => m.Material.Equals(material, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>Every material of a style and colour: one, or one per size variant for Basics.</summary>
    public static IEnumerable<CatalogMaterial> MaterialsOf(CatalogStyle style, CatalogColor color) =>
        style.Sizes.GroupBy(style.MaterialStyle)
            .Select(g => new CatalogMaterial(g.Key + color.Code, style, color, g.ToList()));

    /// <summary>Every material of the catalogue.</summary>
    public IEnumerable<CatalogMaterial> Materials() =>
        Styles.SelectMany(s => s.Colors.SelectMany(c => MaterialsOf(s, c)));

    /// <summary>List price of a material's size in a sales org (0010 USD, 1010 CAD), or null.</summary>
    public decimal? ListPrice(string material, string size, string salesOrg) =>
        FindStyle(material)?.Group(size)?.List.GetValueOrDefault(salesOrg);

    /// <summary>Sale price of a material's size in a sales org, or null when not on sale.</summary>
    public decimal? SalePrice(string material, string size, string salesOrg) =>
        FindStyle(material)?.Group(size)?.Sale?.TryGetValue(salesOrg, out var p) == true ? p : null;

    /// <summary>The price charged: the sale price when there is one, else the list price.</summary>
    public decimal? Price(string material, string size, string salesOrg) =>
        SalePrice(material, size, salesOrg) ?? ListPrice(material, size, salesOrg);

    /// <summary>Stock rows of a material at a plant: on hand today, and incoming stock at its date;
    /// a date with any stock carries every size of the material, zeros included (the add-to-cart
    /// form lays out its cells by position).</summary>
    public List<OrderedAvailItem> Stock(string material, string plant)
    {
        var m = FindMaterial(material);
        if (m is null) return new();
        var rows = new List<OrderedAvailItem>();
        void Add(List<int>? qty, DateTime date)
        {
            if (qty is null || m.Sizes.All(size => m.Style.Sizes.IndexOf(size) is var i && (i >= qty.Count || qty[i] == 0))) return;
            foreach (var size in m.Sizes)
            {
                var i = m.Style.Sizes.IndexOf(size);
                rows.Add(new OrderedAvailItem { Material = m.Material, Plant = plant, Size = size, AvailableQty = i < qty.Count ? qty[i] : 0, AvailableDate = date, SortOrder = i });
            }
        }
        Add(m.Color.Stock.GetValueOrDefault(plant), DateTime.Today);
        foreach (var incoming in m.Color.Incoming.Where(x => x.Plant == plant))
            Add(incoming.Qty, DateTime.Today.AddDays(incoming.InDays));
        return rows;
    }

    /// <summary>Quantity of a material's size at a plant available by a date (today when null).</summary>
    public int StockQty(string material, string size, string plant, DateTime? by = null) =>
        (int)Stock(material, plant).Where(x => x.Size == size && x.AvailableDate <= (by ?? DateTime.Today)).Sum(x => x.AvailableQty);

    /// <summary>Styles matching every keyword (style number, name, description, brand, gender,
    /// colour names and codes, tag names) and carrying all the given tag ids.</summary>
    public IEnumerable<CatalogStyle> Search(string? keywords, IEnumerable<int>? tagIds = null)
    {
        var words = (keywords ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        var tags = tagIds?.ToList() ?? new();
        return Styles.Where(s => tags.All(s.TagIds.Contains) && words.All(w => SearchText(s).Contains(w, StringComparison.OrdinalIgnoreCase)));
    }

    private string SearchText(CatalogStyle s) => string.Join(' ',
        new[] { s.StyleNumber, s.Name, s.Description, s.Brand, s.Gender }
            .Concat(s.Colors.SelectMany(c => new[] { c.Code, c.Name, s.StyleNumber + c.Code }))
            .Concat(Tags.Where(t => s.TagIds.Contains(t.TagId)).Select(t => t.Tag)));

    /// <summary>The image-library assets of a style, as the client reads them.</summary>
    public static List<ProductAsset> Assets(CatalogStyle style) => style.Assets.Select(a => new ProductAsset
    {
        MaterialNumber = style.StyleNumber,
        MaterialDescription = style.Name,
        FileName = a.FileName,
        PhotoType = a.Type,
        DnldType = Enum.Parse<DnldType>(a.Type),
    }).ToList();

    /// <summary>Assets of the styles whose number or name contains the term.</summary>
    public List<ProductAsset> SearchAssets(string term) => Styles
        .Where(s => s.StyleNumber.Contains(term, StringComparison.OrdinalIgnoreCase) || s.Name.Contains(term, StringComparison.OrdinalIgnoreCase))
        .SelectMany(Assets).ToList();
}

/// <summary>A style (8 characters: gender letter, brand letter, then the number; Basics start with
/// MR and end in 0, their materials carry the size variant 1/2/3 at index 7).</summary>
public class CatalogStyle
{
    public string StyleNumber { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string Brand { get; set; } = string.Empty;
    /// <summary>Mens, Womens, Unisex (as Extensions.ToGender gives it).</summary>
    public string Gender { get; set; } = string.Empty;
    /// <summary>A SAPCategory.Code.</summary>
    public string SAPCategory { get; set; } = string.Empty;
    /// <summary>A SizeSegment.Code.</summary>
    public string SizeSegment { get; set; } = string.Empty;
    /// <summary>Core (always stocked) or else fashion.</summary>
    public bool Core { get; set; }
    public bool Partner { get; set; }
    public bool IsNew { get; set; }
    /// <summary>Display text of the size run, e.g. "S-3XL".</summary>
    public string SizeRun { get; set; } = string.Empty;
    /// <summary>The sizes in display order; stock lists follow this order.</summary>
    public List<string> Sizes { get; set; } = new();
    public List<CatalogPriceGroup> PriceGroups { get; set; } = new();
    public List<int> TagIds { get; set; } = new();
    public List<CatalogColor> Colors { get; set; } = new();
    public List<CatalogAsset> Assets { get; set; } = new();

    public bool IsBasics => StyleNumber.IsBasicsStyle();

    public CatalogPriceGroup? Group(string size) => PriceGroups.FirstOrDefault(g => g.Sizes.Contains(size));

    /// <summary>The style part of the material number for a size (Basics: the variant of its price group).</summary>
    public string MaterialStyle(string size) =>
        IsBasics && Group(size)?.Variant is { Length: 1 } v ? StyleNumber[..7] + v : StyleNumber;
}

/// <summary>Sizes sharing one price. List and Sale are keyed by sales org (0010, 1010); Sale is
/// null when not on sale. Variant: the Basics size-variant digit of these sizes.</summary>
public class CatalogPriceGroup
{
    public string? Variant { get; set; }
    public List<string> Sizes { get; set; } = new();
    public Dictionary<string, decimal> List { get; set; } = new();
    public Dictionary<string, decimal>? Sale { get; set; }
}

public class CatalogColor
{
    /// <summary>The colour code; style number + code = material number.</summary>
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    /// <summary>A BaseColors code.</summary>
    public string BaseColor { get; set; } = string.Empty;
    /// <summary>"L" light or "D" dark.</summary>
    public string Shade { get; set; } = string.Empty;
    public string Hex { get; set; } = string.Empty;
    public bool IsDefault { get; set; }
    /// <summary>Plant → quantity on hand per size (in CatalogStyle.Sizes order).</summary>
    public Dictionary<string, List<int>> Stock { get; set; } = new();
    public List<CatalogIncoming> Incoming { get; set; } = new();
}

/// <summary>Stock arriving at a plant InDays from today, per size (in CatalogStyle.Sizes order).</summary>
public class CatalogIncoming
{
    public string Plant { get; set; } = string.Empty;
    public int InDays { get; set; }
    public List<int> Qty { get; set; } = new();
}

/// <summary>An image-library asset; Type is a DnldType name; lifestyle images carry _LFS_ in the name.</summary>
public class CatalogAsset
{
    public string FileName { get; set; } = string.Empty;
    public string Type { get; set; } = string.Empty;
    public bool Lifestyle => FileName.Contains("_LFS_");
    public string Url => CatalogStore.ImageServer + FileName;
}

/// <summary>One material: its number, style, colour and the sizes it covers.</summary>
public record CatalogMaterial(string Material, CatalogStyle Style, CatalogColor Color, List<string> Sizes)
{
    /// <summary>Image name on the image server (style + "_" + colour code).</summary>
    public string Image => Style.StyleNumber + "_" + Color.Code;
    public string Description => Style.Name + ", " + Color.Name;
}
