/*
 * Groups an order header with its item and tracking lists, each null until set.
 */
using System.Collections.Generic;

namespace TeltaZa.Shared.OrderDetails.Models
{
    public class DetailedOrder
    {
        public DetailHeader Header { get; set; }
        public List<OrderItemDetail> Details { get; set; }
        public List<TrackingDetail> Tracking { get; set; }
    }
}
