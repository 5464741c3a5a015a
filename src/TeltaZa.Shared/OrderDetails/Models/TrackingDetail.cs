/*
 * Holds one tracking record with a nullable ship date and a display string derived from it.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TeltaZa.Shared.OrderDetails.Models
{
    public class TrackingDetail
    {
        public string PHORDN { get; set; }
        public string CHTRKN { get; set; }
        public string Tracker { get; set; }
        public string ShipType { get; set; }
        public DateTime? ShippedDate { get; set; }
        [NotMapped]
        public string ShipDateText
        {
            get
            {
                // Returns the current-culture short date when a date is set, and an empty string
                // when ShippedDate is null.
                if (ShippedDate.HasValue)
                    return ShippedDate.Value.ToShortDateString();
                return "";
            }
        }
    }
}
