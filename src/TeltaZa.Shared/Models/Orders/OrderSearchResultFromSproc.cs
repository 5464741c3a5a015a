/*
 * Receives one raw order search row, with a single Invoice and Logo per row, dates as DateTime and
 * the tracker status as text.
 */
using System;

namespace TeltaZa.Shared.Models.Orders
{
    public class OrderSearchResultFromSproc
    {
        public string OrderNumber { get; set; } = string.Empty;
        public string PONumber { get; set; } = string.Empty;
        
        public string AccountName { get; set; } = string.Empty;
        public string ShipToName { get; set; } = string.Empty;
        public string TrackerStatus { get; set; } = string.Empty;
        public DateTime EntryDate { get; set; }
        public DateTime StartShipDate { get; set; }
        /// <summary>
        /// Invoice and Logo have no default, so unlike the other strings they can be null.
        /// </summary>
        public string Invoice { get; set; }
        public decimal Units { get; set; }
        public string Logo { get; set; }
        public bool HasTracking { get; set; }
    }
}
