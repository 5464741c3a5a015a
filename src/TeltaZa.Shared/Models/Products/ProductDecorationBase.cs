/*
 * Adds four logo strings for team, league, description and number to the ProductBase fields.
 */
namespace TeltaZa.Shared.Models.Products;

public class ProductDecorationBase : ProductBase
{
    public string LogoTeam { get; set; }

    public string LogoLeague { get; set; }

    public string LogoDescription { get; set; }

    public string LogoNumber { get; set; }
}
