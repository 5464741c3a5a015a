/*
 * Plain mutable holder of three strings for a style, its name and an image.
 */
namespace TeltaZa.Shared.Models.Products;

public class Companion
{
    public string Style { get; set; }

    public string StyleName { get; set; }

    public string Image { get; set; }
}
