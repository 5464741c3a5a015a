/*
 * Holds product family search results and validation reports for a style and its materials.
 * StyleValidation holds style-level checks and one MaterialValidation per material. Each
 * MaterialValidation records data, image, color, availability and pricing flags, keyword lists
 * grouped under string keys, active sites, and the flags Expand, ShowKeywords and ShowActiveSites.
 * Only four of those flags decide whether a material counts as valid.
 */
using TeltaZa.Shared.Models.Pricing;
using System;
using System.Collections.Generic;


namespace TeltaZa.Shared.Models.Products
{
    public class ProductSearchResultFamily
    {
        /// <summary>
        /// Nullable, so a family with no known order date keeps null.
        /// </summary>
        public DateTime? LatestOrderDate { get; set; }
        public List<ProductDecorationBase> Products { get; set; } = new List<ProductDecorationBase>();
        public List<ProductColor> Colors { get; set; } = new List<ProductColor>();
    }

   
    public class StyleValidation
    {
        public bool HasPimData { get; set; }
        public bool HasProImage { get; set; }
        public bool HasDefaultColor { get; set; }
        public bool HasCompanions { get; set; }
        public bool HasPartner { get; set; }
        public bool SiteSearchable { get; set; }
        public bool ShowKeywords { get; set; }
        public List<MaterialValidation> MaterialValidations { get; set; } = new List<MaterialValidation>();
        /// <summary>
        /// Each key maps to its own list of keywords; the dictionary starts empty.
        /// </summary>
        public Dictionary<string, List<string>> Keywords { get; set; } = new Dictionary<string, List<string>>();

    }

    public class MaterialValidation
    {
        public string Material { get; set; }
        public bool HasPimData { get; set; }
        public bool HasMannImage { get; set; }
        public bool HasProImage { get; set; }
        public bool HasLfsImage { get; set; }
        public bool HasStuImage { get; set; }
        public bool HasColorData { get; set; }
        public bool HasAvailability { get; set; }
        public bool HasPricing { get; set; }
        public bool Expand { get; set; }
        public bool ShowKeywords { get; set; }
        public bool ShowActiveSites { get; set; }

        /// <summary>
        /// Image flags do not count here: a material with every flag true except HasPricing is
        /// invalid, while one that lacks every image but has the four checked flags is valid.
        /// </summary>
        public bool IsValid => HasPimData && HasColorData && HasAvailability && HasPricing;
        public Dictionary<string, List<string>> Keywords { get; set; } = new Dictionary<string, List<string>>();
        public List<string> ActiveSites { get; set; } = new List<string>();


    }
}
