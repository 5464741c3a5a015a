/*
 * Holds a material, plant and sales organization with optional activation and deactivation dates;
 * every member may be null.
 */
using System;

namespace TeltaZa.Shared.Models.Cart
{
    public class BlackoutItem
    {
        public string? Material { get; set; }
        public string? Plant { get; set; }
        public string? SalesOrg { get; set; }
        public DateTime? ActivateDate { get; set; }
        public DateTime? DeactivateDate { get; set; }
    }
}
