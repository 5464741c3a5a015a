/*
 * Describes a shipping option for a site: its SAP ship-via code, description, sort order, an
 * optional date window from StartDay to LastDay, and flags such as Disabled and UsePromoCode.
 * siteInfo is NotMapped, so the database never fills it and it stays null unless code assigns it.
 */
using TeltaZa.Shared.Models.General;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TeltaZa.Shared.Models.Orders
{
    public class FreightOption
    {
        public int     FreightOptionKey { get; set; }
        public string SAPShipVia { get; set; }
        public string? MethodDays { get; set; }
        public int?   SortOrder { get; set; }
        public string Description { get; set; }
        public string? Company { get; set; }
        public string OptionType { get; set; }
        public string ShippingType { get; set; }
        public string OptionRulesKey { get; set; }
        /// <summary>
        /// NormalOnly and Disabled are nullable, so null is distinct from false.
        /// </summary>
        public bool? NormalOnly { get; set; }
        public string SiteID { get; set; }
        public bool? Disabled { get; set; }
        public DateTime? StartDay { get; set; }
        public DateTime? LastDay { get; set; }
        public bool    UsePromoCode { get; set; }
        [NotMapped]
        public SiteInfo siteInfo { get; set; }
    }
}
