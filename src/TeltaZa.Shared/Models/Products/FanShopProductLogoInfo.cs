/*
 * Team logo data where Colors starts as an empty list, so adding needs no null check.
 */
namespace TeltaZa.Shared.Models.Products;

public class FanShopProductLogoInfo
{
    public string TeamName { get; set; }

    public string TeamLeague { get; set; }

    public List<string> Colors { get; set; } = new();
}
