/*
 * Describes one color option with its name, key, hex, Pms and family values plus a settable
 * selection flag.
 */
namespace TeltaZa.Shared.Models.Products
{
    public class ProductColor
    {
        public string ColorName { get; set; }
        public string ColorKey { get; set; }
        public string ColorHex { get; set; }
        public string ColorPms { get; set; }
        public string ColorFamily { get; set; }
        public bool IsSelected { get; set; }
    }
}
