/*
 * Plain holder for eight rectangle measurements whose setters are independent, so Right and Bottom
 * are never derived from Left, Top, Width and Height.
 */
namespace TeltaZa.Shared.Models
{
    public class BoundingClientRect
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public double Left { get; set; }
    }
}
