/*
 * Flat, all-string account record combining ids, names, address lines and a SalesCube value. Every
 * property starts as an empty string, so unset fields read as empty rather than null and can be
 * concatenated or compared without null checks.
 */
namespace TeltaZa.Shared.Models.Account
{
    public class SAPAccount
    {
        public string AccessListKey { get; set; } = string.Empty;
        /// <summary>
        /// AccountId is a string here, unlike the int AccountID on ExtranetSAPAccountNumber.
        /// </summary>
        public string AccountId { get; set; } = string.Empty;
        public string AccountName { get; set; } = string.Empty;
        public string Address1 { get; set; } = string.Empty;
        public string Address2 { get; set; } = string.Empty;
        public string Address3 { get; set; } = string.Empty;
        public string BaseAccount { get; set; } = string.Empty;
        public string City { get; set; } = string.Empty;
        public string CoName { get; set; } = string.Empty;
        public string CountryCode { get; set; } = string.Empty;
        public string ParagonAccount { get; set; } = string.Empty;
        public string POBoxCode { get; set; } = string.Empty;
        public string PostalCode { get; set; } = string.Empty;
        public string SalesCube { get; set; } = string.Empty;
        public string SAPNumber { get; set; } = string.Empty;
        public string State { get; set; } = string.Empty;
    }
}
