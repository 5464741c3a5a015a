/*
 * Holds one account's editable fields as a plain data object with no behavior, so the server
 * receives exactly what the sender set. Strings start empty and the SAP list starts empty rather
 * than null.
 */
using TeltaZa.Shared.Enums.Account;

namespace TeltaZa.Shared.Models.Account
{
    /// <summary>
    /// The account fields sent to create or modify an account (see AccountDetail.ToUploadForm).
    /// </summary>
    public class AccountDetailUploadForm
    {
        public int ID { get; set; }
        public string Login { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Contact { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string Phone { get; set; } = string.Empty;
        public string Fax { get; set; } = string.Empty;
        public string Cell { get; set; } = string.Empty;
        public string Address1 { get; set; } = string.Empty;
        public string Address2 { get; set; } = string.Empty;
        public string Address3 { get; set; } = string.Empty;
        public string City { get; set; } = string.Empty;
        public string State { get; set; } = string.Empty;
        public string Zip { get; set; } = string.Empty;
        /// <summary>
        /// SalesType and OrderConfirmation are nullable, so a form can leave them unset instead of
        /// sending 0 or false.
        /// </summary>
        public int? SalesType { get; set; }
        public int TypeID { get; set; }
        public string Type { get; set; } = string.Empty;
        public string NTLogin { get; set; } = string.Empty;
        public string AccountNum { get; set; } = string.Empty;
        public bool? OrderConfirmation { get; set; }
        public string FirstName { get; set; } = string.Empty;
        public string LastName { get; set; } = string.Empty;
        public bool Disabled { get; set; }
        /// <summary>
        /// Null leaves the role unset.
        /// </summary>
        public AccountRole? CustomerRole { get; set; }
        public int AlertPreference { get; set; }
        /// <summary>
        /// Starts as an empty list; it holds the SAP account numbers sent with the form.
        /// </summary>
        public List<ExtranetSAPAccountNumber> SAPAccounts { get; set; } = new();
    }
}
