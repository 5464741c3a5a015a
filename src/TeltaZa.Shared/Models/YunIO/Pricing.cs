/*
 * Holds five decimal order totals; nothing here computes one from another.
 */
namespace TeltaZa.Shared.Models.YunIO
{
    public class Pricing
    {
        public decimal ProductTotal { get; set; }
        public decimal SubTotal { get; set; }
        public decimal VASTotal { get; set; }
        public decimal Discount { get; set; }
        public decimal Tax { get; set; }
    }
}
