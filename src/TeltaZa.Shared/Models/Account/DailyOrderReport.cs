/*
 * Groups a day's received orders and shipped orders into two lists of rows. The Column attributes
 * give several properties names such as "Order #" or "Sold To", with spaces and symbols the
 * property names cannot hold. Rows with no attribute keep their property name.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace TeltaZa.Shared.Models.Account
{
    public class DailyOrderReport
    {
        /// <summary>
        /// Neither list is initialised, so both are null until assigned.
        /// </summary>
        public List<ReceivedOrder> ReceivedOrdersReport { get; set; }
        public List<ShippedOrder> ShippedOrdersReport { get; set; }
    }

    public class ReceivedOrder
    {
        [Column("Order #")]
        public string OrderNumber { get; set; } = string.Empty;
        [Column("Sold To")]
        public string SoldTo { get; set; }
        public string Customer { get; set; }
        [Column("PO #")]
        public string PONumber { get; set; } = string.Empty;
        [Column("VRLink #")]
        public string VRLinkNumber { get; set; }
        public string? PromoID { get; set; }
        /// <summary>
        /// Units and Amount are nullable, so a received order may lack either value.
        /// </summary>
        public decimal? Units { get; set; }
        public decimal? Amount { get; set; }
        [Column("Entry Date")]
        public DateTime? EntryDate { get; set; }
        [Column("Rep #")]
        public string SalesRepNumber { get; set; }
    }

    public class ShippedOrder
    {
        [Column("Order #")]
        public string OrderNumber { get; set; } = string.Empty;
        [Column("Sold To")]
        public string SoldTo { get; set; }
        public string Customer { get; set; }
        [Column("PO #")]
        public string PONumber { get; set; } = string.Empty;
        [Column("Rep #")]
        public string SalesRepNumber { get; set; }
        [Column("VRLink #")]
        public string VRLinkNumber { get; set; }
        /// <summary>
        /// A decimal rather than a DateTime, unlike EntryDate on received orders.
        /// </summary>
        public decimal ShipDate { get; set; }
        [Column("Ship Via")]
        public string ShipVia { get; set; } = string.Empty;
        /// <summary>
        /// TrackingID has no Column attribute and starts null. TrackNumber below is named "Track #"
        /// and starts empty.
        /// </summary>
        public string TrackingID { get; set; }
        [Column("Track #")]
        public string TrackNumber { get; set; } = string.Empty;
        /// <summary>
        /// Not nullable, so a row without a value reads as zero. Amount below stays nullable.
        /// </summary>
        [Column("Units Shipped")]
        public decimal UnitsShipped { get; set; }
        public decimal? Amount { get; set; }
    }
}
