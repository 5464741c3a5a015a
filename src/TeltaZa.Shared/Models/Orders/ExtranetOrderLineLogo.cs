/*
 * Describes a logo on an order line, linked by CartID and CartDetailID, which are ints here but
 * decimals in the header and line models.
 */
namespace TeltaZa.Shared.Models.Orders
{
    public class ExtranetOrderLineLogo
    {
        public int    CartID { get; set; }
        public int    CartDetailID { get; set; }
        public string LogoType { get; set; }
        public string LogoMaterial { get; set; }
        public string LogoChargeCode { get; set; }
        public string LogoField1 { get; set; }
        public string LogoField2 { get; set; }
        public string LogoField3 { get; set; }
        public int    ID { get; set; }
        public string? Notes { get; set; }
    }
}
