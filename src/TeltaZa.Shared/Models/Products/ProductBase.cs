/*
 * Common product fields inherited by the decoration, detail and search-result models. Price is a
 * non-nullable decimal that reads 0 when unset, while OriginalPrice is nullable and can stay null.
 * The bool flags default to false, and DefaultColor is nullable, so it can also be left unset.
 */
namespace TeltaZa.Shared.Models.Products;

public class ProductBase
{
    public string Image { get; set; }

    public string MannImage { get; set; }

    public string ProImage { get; set; }

    public string MaterialDescription { get; set; }

    public string MaterialNumber { get; set; }

    public string ColorCode { get; set; }

    public string ColorDescription { get; set; }

    public string StyleNumber { get; set; }

    public string PriceText { get; set; }

    public decimal? OriginalPrice { get; set; }

    public decimal Price { get; set; }

    public bool Discontinued { get; set; }

    public bool Clearance { get; set; }

    public bool WebExclusive { get; set; }

    public bool Promotional { get; set; }

    public bool HasExtended { get; set; }

    public bool HasSalePrice { get; set; }

    public bool IsNew { get; set; }

    public bool? DefaultColor { get; set; }
}
