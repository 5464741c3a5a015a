/*
 * Carries product search filters with preset defaults. The two price bounds reject negative input,
 * and Discount is computed on each read from the SalesPrice and RegularPrice flags.
 */
using System;
using System.Collections.Generic;

namespace TeltaZa.Shared.Models
{
	public class ProductSearchParameters
	{
		public string Site { get; set; } = "corp";
		public string SiteID { get; set; } = "ex_cus";
		public string Channel { get; set; } = "Corporate";
		public string Keywords { get; set; } = string.Empty;
		public List<int> TagIDs { get; set; } = new List<int>();
		public string PriceType { get; set; } = "WHSL";
		public List<string> Warehouse { get; set; } = new List<string>();
		public ProductAvailability Availability { get; set; } = ProductAvailability.Noset;
		public List<string> CustomerTypes { get; set; } = new List<string>();

		private decimal? _minPrice;
		public decimal? MinPrice { 
			get{ return _minPrice; }
			set{
				if (_minPrice == value) return;
				// In this lifted comparison 0 > null is false, so null is accepted and clears the
				// bound. A negative value such as -5 is dropped silently and the old value stays.
				if(default(decimal) > value) return;
				_minPrice = value;
			}
		}
		
		private decimal? _maxPrice;
		public decimal? MaxPrice {
			get { return _maxPrice; }
			set
			{
				if (_maxPrice == value) return;
				if (default(decimal) > value) return;
				_maxPrice = value;
			}
		}
		public int QueryID { get; set; }
		public DateTime? AvailableBy { get; set; } = null;
		public bool SalesPrice { get; set; } = true;
		public bool RegularPrice { get; set; } = true;
		public int SizeRun { get; set; }
		public string Discount {
			get{
				return CalculateDiscount();
			}
		}

		/// <summary>
		/// Both flags true gives All, only RegularPrice gives Full, only SalesPrice gives Any, and
		/// both false also falls through to Full.
		/// </summary>
		private string CalculateDiscount()
		{
			if (RegularPrice && SalesPrice)
				return "All";
			else if(RegularPrice)
				return "Full";
			else if (SalesPrice) return "Any";
			return "Full";
		}

		public bool PartnerStylesOnly { get; set; }

		public static ProductSearchParameters FromURL(string url)
		{
            return new ProductSearchParameters();
		}
    }
}
