/*
 * Per-color product data held as plain strings, including the release date, fabric weight and
 * shipping weight, which are not parsed into numbers or dates here. The four flags default to
 * false.
 */
namespace TeltaZa.Shared.Models.Products;

public class ProductColorDetail
{
    public string Material { get; set; }

    public string ColorKey { get; set; }

    public string ColorHex { get; set; }

    public string ColorPms { get; set; }

    public string ItemBuyType { get; set; }

    public string ItemCountryOfOrigin { get; set; }

    public string ItemPackDimensionsShippingWeight { get; set; }

    public string ProductReleaseDate { get; set; }

    public string FabricWeight { get; set; }

    public bool NewFlag { get; set; }

    public bool LimitedFlag { get; set; }

    public bool SusFlag { get; set; }

    public bool GRSFlag { get; set; }
}
