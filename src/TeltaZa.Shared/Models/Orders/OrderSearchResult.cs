/*
 * Shapes one order search row for JSON output: invoices and logos are lists, dates are DateOnly
 * values written through DateOnlyJsonConverter, and TrackerStatus is an enum.
 * OrderSearchResultFromSproc holds the same data with a single Invoice and Logo, DateTime dates
 * and a text status, so converting from it means collecting those values into the lists and
 * mapping the types.
 */
using TeltaZa.Shared.Enums.Orders;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TeltaZa.Shared.Models.Orders
{
    public class OrderSearchResult
    {
        public string OrderNumber { get; set; } = string.Empty;
        public string PONumber { get; set; } = string.Empty;
        public List<string> Invoices { get; set; } = new List<string>();
        public string AccountName { get; set; } = string.Empty;
        public string ShipToName { get; set; } = string.Empty;
        /// <summary>
        /// The converter controls how the date-only value is written to and read from JSON.
        /// </summary>
        [JsonConverter(typeof(DateOnlyJsonConverter))]
        public DateOnly EntryDate { get; set; }
        public List<string> Logos { get; set; } = new List<string>();
        [JsonConverter(typeof(DateOnlyJsonConverter))]
        public DateOnly StartShipDate { get; set; }
        public decimal Units { get; set; }
        public TrackerStatus TrackerStatus { get; set; }
        public bool HasTracking { get; set; }
    }
}
