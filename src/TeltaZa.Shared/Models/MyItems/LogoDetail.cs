/*
 * Describes one logo on an item: its material, placement and color-up.
 */
namespace TeltaZa.Shared.Models.MyItems;

public class LogoDetail
{
    public string? LogoMaterial {get; set; }
    public string? Placement { get; set; }
    public string? ColorUp { get; set; }
}
