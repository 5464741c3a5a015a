/*
 * Records how much of a material is available at a plant, in a given size, from a given date.
 */
using System;

namespace TeltaZa.Shared.Models.Cart
{
    public class CartAvailItem
    {
        public DateTime AvailableDate { get; set; }

        public double AvailableQty { get; set; }

        public string? Material { get; set; }

        public string? Plant { get; set; }

        public string? Size { get; set; }

    }

    /// <summary>
    /// Adds a sort position to an availability row.
    /// </summary>
    public class OrderedAvailItem : CartAvailItem
    {
        public int SortOrder { get; set; }
    }
}
