/*
 * Pairs a logo material number with its description.
 */
namespace TeltaZa.Shared.Models.MyItems;

public class Logo
{
    public string? MaterialNumber { get; set; }
    public string? MaterialDescription { get; set; }
}
