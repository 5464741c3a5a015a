/*
 * Holds the header of one extranet order as a flat record: order and cart identifiers, submission
 * details, ship-to address, payment details and totals. Most dates and money amounts are nullable
 * strings rather than DateTime or decimal, so any parsing or formatting happens in the code that
 * uses this class. LineCount is marked NotMapped, so Entity Framework neither reads nor writes it,
 * and any value comes from code that sets it.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TeltaZa.Shared.Models.Orders
{
    public class ExtranetOrderHeader
    {
        public decimal ExtranetOrderReferenceNo { get; set; }
        public string? SapOrderDocument { get; set; }

        /// <summary>
        /// CartID is a decimal here and in ExtranetOrderLine, but an int in ExtranetOrderLineLogo,
        /// so matching logos to this header needs a conversion.
        /// </summary>
        public decimal CartID { get; set; }
        public int     AccountID { get; set; }
        public string? SiteID { get; set; }
        public DateTime DateSubmitted { get; set; }
        public int     OrderStatus { get; set; }
        public bool    AllowBackOrder { get; set; }
        public string? PaymentTerms { get; set; }
        public string? OrderType { get; set; }
        public string? ShipViaCode { get; set; }
        public string? OrderReason { get; set; }
        public string? EmbroideryHoldStatus { get; set; }
        public string? DepartmentNumber { get; set; }
        public string? DivisionValue { get; set; }
        public string? DistributionValue { get; set; }


        public string? PurchaseOrderDate { get; set; }
        public string? SalesOrderDate { get; set; }
        public string? CustomerStartDate { get; set; }
        public string? CustomerCompleteDate { get; set; }
        public string? SoldTo { get; set; }
        public string? ShipTo { get; set; }
        public string? ShipName { get; set; }
        public string? ShipName2 { get; set; }
        public string? ShipAddress1 { get; set; }
        public string? ShipAddress2 { get; set; }
        public string? ShipPostOfficeBox { get; set; }
        public string? ShipCity { get; set; }
        public string? ShipPostalCode { get; set; }
        public string? ShipCountry { get; set; }
        public string? ShipStateRegion { get; set; }
        public string? ShipCustomerReference { get; set; }


        public string? PurchaseOrderNumber { get; set; }
        public int     RewardsID { get; set; }
        public string? CardOnFile { get; set; }
        public string? OrderSubTotal { get; set; }
        public string? OrderTaxSubTotal { get; set; }
        /// <summary>
        /// Nullable, so null is a third state that is separate from false.
        /// </summary>
        public bool? TestOrder { get; set; }
        public string? ConfirmationEmails { get; set; }
        public string? ThirdPartyAccountNumber { get; set; }
        public string? BillingCountry { get; set; }
        public string? CardType { get; set; }
        public string? Expiry { get; set; }
        public string? NameOnCard { get; set; }
        [NotMapped]
        public int LineCount { get; set; }
    }
}
