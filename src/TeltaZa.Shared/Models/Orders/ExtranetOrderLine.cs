/*
 * Represents one line of an extranet order, linked to its header by CartID; subtotal and tax are
 * kept as strings and quantity as a decimal.
 */
using System;

namespace TeltaZa.Shared.Models.Orders
{
    public class ExtranetOrderLine
    {
        public decimal    CartDetailID { get; set; }
        public decimal    CartID { get; set; }
        public string     ItemMaterialNumber { get; set; }
        public string     ItemSize { get; set; }
        public string     ItemValue { get; set; }
        public decimal    Quantity { get; set; }
        public string     LineSubTotal { get; set; }
        public string     LineTax { get; set; }
        public DateTime   ShipDate { get; set; }
        public string     Plant { get; set; }
        /// <summary>
        /// Nullable, so a line can exist without a DetailID.
        /// </summary>
        public decimal?   DetailID { get; set; }
    }
}
