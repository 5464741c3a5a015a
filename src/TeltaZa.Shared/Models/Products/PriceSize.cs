/*
 * Holds a material's size list and its price figures as strings, so no number parsing or
 * formatting happens here.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TeltaZa.Shared.Models.Products
{
    public class PriceSize
    {
        public string Material { get; set; }
        public string SizeList { get; set; }
        public string MSRP { get; set; }
        public string WHSL { get; set; }
        public string Sale { get; set; }
        public string CA { get; set; }
    }
}
