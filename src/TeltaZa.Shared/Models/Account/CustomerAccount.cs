/*
 * Holds a customer's SAP and site settings, preset to guest defaults, and works out Country from
 * SalesOrg.
 */
namespace TeltaZa.Shared.Models.Account
{
    public class CustomerAccount
    {
        /// <summary>
        /// No setter: each read recomputes the value from SalesOrg through ToCountry, so changing
        /// SalesOrg changes Country.
        /// </summary>
        public string Country
        {
            get
            {
                return SalesOrg.ToCountry();
            }
        }

        public string SAPCustomerNumber { get; set; } = string.Empty;
        public string CompanyName { get; set; } = string.Empty;
        public string Name { get; set; } = "Guest";
        /// <summary>
        /// A string rather than a number, so the leading zeros are kept.
        /// </summary>
        public string SalesOrg { get; set; } = "0010";
        public int CustomerGroup { get; set; } = 20;
        public int CustomerType { get; set; } = 172;
        public bool AllowOrder { get; set; } = false;
        public string Site { get; set; } = "corp";
        public string SiteId { get; set; } = "ex_cus";
        public string Channel { get; set; } = "Corporate";
        public string WMTSiteId { get; set; } = "corp";
    }
}
