/*
 * Extends CartDisplay with per-size open and shipped quantity tables, totals summed from those
 * tables and from the inherited QtyTable, and line fields for plant, tracker status, contacts,
 * shipping address, cartons and logo additions. The constructor creates only the open and shipped
 * tables, so their totals are 0 while empty.
 */
using System.Collections.Generic;
using System.Linq;
using TeltaZa.Shared.Models.Cart;
using TeltaZa.Shared.OrderDetails.Models;

namespace TeltaZa.Shared.OrderDetails.Models
{
    public class OrderItemDetail : CartDisplay
    {
        public List<LineLogo> LogoAdditions { get; set; }
        public Dictionary<string, int> OpenQtyTable { get; set; }
        public Dictionary<string, int> ShippedQtyTable { get; set; }
        public int OrderTotal { 
            // Sums the QtyTable inherited from CartDisplay, so it needs that table to be set, or
            // Sum throws ArgumentNullException.
            get => QtyTable.Sum(x => x.Value);
        }
        public int OpenTotal
        {
            // Enumerable.Sum over int is checked, so a total beyond int.MaxValue throws
            // OverflowException; for example, S 2 and M 3 give 5.
            get => OpenQtyTable.Sum(x => x.Value);
        }
        public int ShippedTotal
        {
            get => ShippedQtyTable.Sum(x => x.Value);
        }
        public string Plant { get; set; }
        /// <summary>
        /// Non-nullable here, unlike TrackerStatus on OrderHeader, so it can be passed straight to
        /// ToTrackerStatus.
        /// </summary>
        public int TrackerStatus { get; set; }
        public string DelBlk { get; set; }
        public string CSRepName { get; set; }
        public int CustGroup { get; set; }
        public string EmbRepName { get; set; }
        public string WMIOrderType { get; set; }
        public string CSREmail { get; set; }
        public string EMBEmail { get; set; }
        public string EDTStatus { get; set; }
        public string Tracking { get; set; }
        public string ShipViaDesc { get; set; }
        public string CreditStatus { get; set; }
        public string SHIPSTREET { get; set; }
        public string SHIPSTRSUP { get; set; }
        public string SHIPTOPOST { get; set; }
        public string SHIPTOCITY { get; set; }
        public string SHIPTOCOUNTRY { get; set; }
        public string SHIPTOREGION { get; set; }
        public string ScheduleLineDelvDate { get; set; }
        public string PT { get; set; }
        /// <summary>
        /// Cartons and LogoAdditions are not created by the constructor and stay null until
        /// assigned.
        /// </summary>
        public Dictionary<string, Carton> Cartons { get; set; }
        public OrderItemDetail()
        {
            OpenQtyTable = new Dictionary<string, int>();
            ShippedQtyTable = new Dictionary<string, int>();
        }
    }
}
