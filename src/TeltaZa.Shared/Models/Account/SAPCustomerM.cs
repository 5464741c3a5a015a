namespace TeltaZa.Shared.Models.Account
{
    /// <summary>
    /// SAP Customer Details
    /// </summary>
    public class SAPCustomerM
    {
        /// <summary>
        /// Every string field here has no default, so any of them may be null when a row leaves it
        /// unset.
        /// </summary>
        public int CustomerMasterID { get; set; }
        public string CustomerNumber { get; set; }
        public string CustomerAccountGroup { get; set; }
        /// <summary>
        /// Used to store SAP Division
        /// </summary>
        public string SearchTerm2 { get; set; }
        /// <summary>
        /// Used to store SAP Area - And/Or Country
        /// </summary>
        public string SalesOrganization { get; set; }
        public string AddressKey { get; set; }
        public string CustomerName1 { get; set; }
        public string CustomerName2 { get; set; }
        public string COName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public string CountryCode { get; set; }
        public string StateProvince { get; set; }
        public string POBoxCode { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string VCAccountNumber { get; set; }
        /// <summary>
        /// The block fields below are kept as raw strings and are not interpreted in this model.
        /// </summary>
        public string CentralOrderBlock { get; set; }
        public string AlternateCustomerID { get; set; }
        public string TermsOfPaymentCode { get; set; }
        /// <summary>
        /// Based on customer AR Type (Net, Due 1st of Month, Cash in Advance, etc)
        /// </summary>
        public string AssignmentNumberSort { get; set; }
        public string ToleranceGroup { get; set; }
        public string BlockPaymentCode { get; set; }
        public string HouseBankCode { get; set; }
        public string LockBoxCode { get; set; }
        /// <summary>
        /// I = Individual, O = Consolidated
        /// </summary>
        public string OrderCombinationCode { get; set; }
        public string IncoTerms1 { get; set; }
        public string IncoTerms2 { get; set; }
        public string Attribute1 { get; set; }
        public string Attribute2 { get; set; }
        public string Attribute3 { get; set; }
        public string Attribute4 { get; set; }
        public string Attribute6 { get; set; }
        public string Attribute7 { get; set; }
        public string Attribute8 { get; set; }
        /// <summary>
        /// CP, EDU, Corp
        /// </summary>
        public string CustomerGrp { get; set; }
        /// <summary>
        /// Final, US, CN. DM, SO, SP, NN
        /// </summary>
        public string CustType { get; set; }
        public string BuyingGrp { get; set; }
        /// <summary>
        /// 1 = UPS Ground, 2 = Overnight, 3 = 2nd Day, 4 = FedEx XGround
        /// </summary>
        public string ShipVia { get; set; }
        /// <summary>
        /// Dropship, Export-Containers, Export-Pallets, Export-SeaFreight, Inland
        /// </summary>
        public string Distribution { get; set; }
        /// <summary>
        /// Academic, AM Logo, Athletic, Corp Identity, Promo, Sport Licensed
        /// </summary>
        public string Division { get; set; }
        public string SalesVolume { get; set; }
        public string CentralDeliveryBlock { get; set; }
        public string CentralBillingBlock { get; set; }
        public string CentralSalesBlock { get; set; }
        public string CustomerOrderBlock { get; set; }
        public string CustomerDeliveryBlock { get; set; }
        public string CustomerBillingBlock { get; set; }
        public string CustomerSalesBlock { get; set; }
    }


    /// <summary>
    /// The key fields are nullable ints, unlike the string keys on SAPAccount, so a null check is
    /// needed before using them.
    /// </summary>
    public class SAPExtranetsFullAccountAccessList
    {
        public int? AccessListKey { get; set; }
        public int? AccountId { get; set; }
        public string BaseAccount { get; set; }
        public string SAPNumber { get; set; }
        public string ParagonAccount { get; set; }
        public string AccountName { get; set; }
        public string COName { get; set; }
        public string POBoxCode { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string CountryCode { get; set; }
        /// <summary>
        /// This list has no initializer and is null until it is assigned.
        /// </summary>
        public List<Invoice.Cube> SalesCubes { get; set; }
    }

    public class SiteIDAccess
    {
        public string SiteID { get; set; }
        /// <summary>
        /// AccessLevel is a raw int and no range is enforced here.
        /// </summary>
        public int AccessLevel { get; set; }
    }
}
