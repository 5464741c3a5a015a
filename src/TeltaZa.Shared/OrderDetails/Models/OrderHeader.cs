/*
 * Holds one order row for listings: ids, dates with NotMapped short-date strings in the current
 * culture, a unit total, party and invoice fields, a tracking flag, and nullable decoration and
 * tracker values.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TeltaZa.Shared.OrderDetails.Models
{
    public class OrderHeader
    {
        public int? i { get; set; }
        public string OrderNum { get; set; }
        /// <summary>
        /// SearchOrder, SearchSoldTo and SearchShipTo are strings here but long on DetailHeader.
        /// </summary>
        public string SearchOrder { get; set; }
        public DateTime EntryDate { get; set; }
        [NotMapped]
        public string EntryDateString {
            get { return EntryDate.ToShortDateString(); }
        }
        public decimal TotalUnits { get; set; }
        public DateTime StartShipDate { get; set; }
        [NotMapped]
        public string StartShipDateString {
            get { return StartShipDate.ToShortDateString(); }
        }
        public DateTime CloseShipDate { get; set; }
        [NotMapped]
        public string CloseShipDateString {
            get { return CloseShipDate.ToShortDateString(); }
        }
        public string PONumber { get; set; }
        public string SoldTo { get; set; }
        public string SearchSoldTo { get; set; }
        public string ShipTo { get; set; }
        public string SearchShipTo { get; set; }
        public string InvoiceNum { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CustName { get; set; }
        public bool HasTracking { get; set; }
        /// <summary>
        /// Has three states, null, false and true, so test HasValue before treating it as a flag.
        /// </summary>
        public bool? IsDecorated { get; set; }
		/// <summary>
		/// Nullable here, while ToTrackerStatus takes an int, so handle null before calling it.
		/// Values outside 1 to 7 show as Shipped.
		/// </summary>
		public int? TrackerStatus { get; set; }
	}
}
