/*
 * Describes one file for a material; DnldType is marked NotMapped, so data annotation mapping
 * leaves it out of storage.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace TeltaZa.Shared.Models.Products
{
    public class ProductAsset
    {
        public string MaterialNumber { get; set; }
        public string MaterialDescription { get; set; }
        public string FileName { get; set; }
        public string PhotoType { get; set; }
        [NotMapped]
        public DnldType DnldType { get; set; }
    }
}
