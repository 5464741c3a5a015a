/*
 * Pairs a tracking number with item quantities keyed by string; Items stays null unless assigned.
 */
using System.Collections.Generic;

namespace TeltaZa.Shared.OrderDetails.Models
{
    public class Carton
    {
        public string TrackingNumber { get; set; }
        public Dictionary<string, int> Items { get; set; }
    }
}
