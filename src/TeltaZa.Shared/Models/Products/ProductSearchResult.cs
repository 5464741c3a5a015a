/*
 * Search result row that adds nullable MSRP, WHSL, Sale and SaleRate amounts to ProductBase;
 * SortOrder defaults to 0 when unset.
 */
namespace TeltaZa.Shared.Models.Products;

public class ProductSearchResult : ProductBase
{
    public string BaseMaterial { get; set; }

    public decimal? MSRP { get; set; }

    public decimal? WHSL { get; set; }

    public decimal? Sale { get; set; }

    public decimal? SaleRate { get; set; }

    public int SortOrder { get; set; }

    public string MatlGrp2 { get; set; }
}
