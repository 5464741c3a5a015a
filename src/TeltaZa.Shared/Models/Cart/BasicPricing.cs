/*
 * Holds three integer totals and three matching decimal prices. The copy constructor builds a
 * separate instance with the same six values, so later edits to one do not change the other.
 */
using System.Runtime.CompilerServices;

namespace TeltaZa.Shared.Models.Cart
{
    public class BasicPricing
    {
        public int Basics1Total { get; set; }
        public int Basics2Total { get; set; }
        public int Basics3Total { get; set; }
        public decimal Basics1Price { get; set; }
        public decimal Basics2Price { get; set; }
        public decimal Basics3Price { get; set; }

        public BasicPricing()
        {

        }

        /// <summary>
        /// Copies all six values in turn. A null argument throws NullReferenceException at the
        /// first read.
        /// </summary>
        public BasicPricing(BasicPricing basicPricing)
        {
            Basics1Total = basicPricing.Basics1Total;   
            Basics2Total = basicPricing.Basics2Total;   
            Basics3Total = basicPricing.Basics3Total;   
            Basics1Price = basicPricing.Basics1Price;   
            Basics2Price = basicPricing.Basics2Price;   
            Basics3Price = basicPricing.Basics3Price;
        }
    }
}
