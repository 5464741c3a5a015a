/*
 * Bundles one order's header, lines and logos; each part is initialized, so a new instance holds
 * an empty header and empty lists, not nulls.
 */
using System.Collections.Generic;

namespace TeltaZa.Shared.Models.Orders
{
    public class OrderDetail
    {
        public ExtranetOrderHeader OrderHeader { get; set; } = new ExtranetOrderHeader();
        public List<ExtranetOrderLine> OrderLines { get; set; } = new List<ExtranetOrderLine>();
        public List<ExtranetOrderLineLogo> OrderLogos { get; set; } = new List<ExtranetOrderLineLogo>();
    }
}
