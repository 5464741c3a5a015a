using TeltaZa.Shared.Enums.Account;
using System.ComponentModel.DataAnnotations;

namespace TeltaZa.Shared.Models.Account
{
    public class AccountDetail
    {
        /// <summary>
        /// This is the ID of the account.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// This is the login for the account.  It needs to unique for the registration site and if null is unique for
        /// the global account record.  This is the required field.
        /// </summary>
        [Required]
        [MinLength(3, ErrorMessage = "Account login must be a minimum of 3 characters in length.")]
        public string Login { get; set; } = string.Empty;

        /// <summary>
        /// This is the name of the account.  This is a required field.
        /// </summary>
        [Required]
        [MinLength(3, ErrorMessage = "Account name must be a minimum of 3 characters in length.")]
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// This is the contact name that is associated with the account holder.
        /// </summary>
        public string Contact { get; set; } = string.Empty;

        /// <summary>
        /// Email address for the account holder.
        /// </summary>
        [Required]
        [EmailAddress(ErrorMessage = "Must be a valid email address.")]
        public string Email { get; set; } = string.Empty;

        /// <summary>
        /// Phone Number the account holder
        /// </summary>
        public string Phone { get; set; } = string.Empty;

        /// <summary>
        /// Fax number for the account holder
        /// </summary>
        public string Fax { get; set; } = string.Empty;

        /// <summary>
        /// The mobile phone number of for the account holder
        /// </summary>
        public string Cell { get; set; } = string.Empty;

        /// <summary>
        /// The sales type assigned to this account.
        /// </summary>
        public int? SalesType { get; set; }

        /// <summary>
        /// The account type ID number with the customer type of customer being the default value.
        /// </summary>
        public int TypeID { get; set; } = (int)UserType.Customer; //Default to Customer account

        /// <summary>
        /// Description for the account type
        /// </summary>
        public string Type { get; set; } = "Customer";

        /// <summary>
        /// Domain login associated with an assoicate account that will allow a user to login without a password.
        /// </summary>
        public string NTLogin { get; set; } = string.Empty;

        /// <summary>
        /// Address line 1 of the account holder
        /// </summary>
        public string Address1 { get; set; } = string.Empty;

        /// <summary>
        /// Address line 2 of the account holder
        /// </summary>
        public string Address2 { get; set; } = string.Empty;

        /// <summary>
        /// Address line 3 of the account holder
        /// </summary>
        public string Address3 { get; set; } = string.Empty;

        /// <summary>
        /// City of the account holder
        /// </summary>
        public string City { get; set; } = string.Empty;

        /// <summary>
        /// State of the account holder.
        /// </summary>
        public string State { get; set; } = string.Empty;

        /// <summary>
        /// Zip code of the account holder.
        /// </summary>
        public string Zip { get; set; } = string.Empty;

        /// <summary>
        /// This account code is assigned by the SAP master data team.  This is used for consumer accounts only
        /// to identify a street billing and ST sold to number.
        /// </summary>
        public string AccountNum { get; set; } = string.Empty;

        /// <summary>
        /// This is the initials of the admin who either created this account or was setup for the account.
        /// </summary>
        public string Initials { get; set; } = string.Empty;

        /// <summary>
        /// This is the first name of the account holder.   This is a required field.
        /// </summary>
        [Required]
        [MinLength(2, ErrorMessage = "First name must be a minimum of 2 characters in length.")]
        public string FirstName { get; set; } = string.Empty;

        /// <summary>
        /// This is the last name of the account holder.  This is a required field.
        /// </summary>
        [Required]
        [MinLength(2, ErrorMessage = "Last name must be a minimum of 2 characters in length.")]
        public string LastName { get; set; } = string.Empty;

        /// <summary>
        /// Flag to indiciate that the account has been disabled.  Users with disabled logins will not be 
        /// allowed to access the site without contacting admin team.
        /// </summary>
        public bool? Disabled { get; set; } = false;

        public int? RegistrationID { get; set; }
        /// <summary>
        /// Starts empty rather than null; Clone and ToUploadForm enumerate it directly.
        /// </summary>
        public List<ExtranetSAPAccountNumber> SAPAccounts { get; set; } = new List<ExtranetSAPAccountNumber>();
        public bool? OrderConfirmation { get; set; }
        /// <summary>
        /// Nullable, but Clone turns null into false.
        /// </summary>
        public bool? LimitOrderDisplayToPromo { get; set; } = false;
        /// <summary>
        /// Defaults to AccountRole.None rather than null; a null can still be assigned.
        /// </summary>
        public AccountRole? CustomerRole { get; set; } = AccountRole.None;
        public int AlertPreference { get; set; }

        /// <summary>
        /// Copy with its own SAPAccounts list and new entry objects, so editing the copy's SAP
        /// accounts leaves the original unchanged. A null Disabled or LimitOrderDisplayToPromo
        /// becomes false in the copy.
        /// </summary>
        public AccountDetail Clone()
        {
            return new AccountDetail
            {
                ID = this.ID,
                Login = this.Login,
                Name = this.Name,
                Contact = this.Contact,
                Email = this.Email,
                Phone = this.Phone,
                Fax = this.Fax,
                Cell = this.Cell,
                SalesType = this.SalesType,
                TypeID = this.TypeID,
                Type = this.Type,
                NTLogin = this.NTLogin,
                RegistrationID = this.RegistrationID,
                Address1 = this.Address1,
                Address2 = this.Address2,
                Address3 = this.Address3,
                City = this.City,
                State = this.State,
                Zip = this.Zip,
                AccountNum = this.AccountNum,
                Initials = this.Initials,
                OrderConfirmation = this.OrderConfirmation,
                FirstName = this.FirstName,
                LastName = this.LastName,
                Disabled = this.Disabled ?? false,
                LimitOrderDisplayToPromo = this.LimitOrderDisplayToPromo ?? false,
                CustomerRole = this.CustomerRole,
                AlertPreference = this.AlertPreference,
                SAPAccounts = this.SAPAccounts.Select(x => new ExtranetSAPAccountNumber
                {
                    SAPAccountNumRecID = x.SAPAccountNumRecID,
                    AccountID = x.AccountID,
                    SAPAccountNumber = x.SAPAccountNumber,
                    SAPAccountType = x.SAPAccountType,
                    OrderEntry = x.OrderEntry,
                }).ToList(),
            };
        }

        /// <summary>
        /// Initials, RegistrationID and LimitOrderDisplayToPromo are not carried onto the upload
        /// form. Disabled is normalized from null to false, and SAPAccounts is copied entry by
        /// entry as in Clone.
        /// </summary>
        public AccountDetailUploadForm ToUploadForm()
        {
            return new AccountDetailUploadForm
            {
                ID = this.ID,
                Login = this.Login,
                Name = this.Name,
                Contact = this.Contact,
                Email = this.Email,
                Phone = this.Phone,
                Fax = this.Fax,
                Cell = this.Cell,
                Address1 = this.Address1,
                Address2 = this.Address2,
                Address3 = this.Address3,
                City = this.City,
                State = this.State,
                Zip = this.Zip,
                SalesType = this.SalesType,
                TypeID = this.TypeID,
                Type = this.Type,
                NTLogin = this.NTLogin,
                AccountNum = this.AccountNum,
                OrderConfirmation = this.OrderConfirmation,
                FirstName = this.FirstName,
                LastName = this.LastName,
                Disabled = this.Disabled ?? false,
                CustomerRole = this.CustomerRole,
                AlertPreference = this.AlertPreference,
                SAPAccounts = this.SAPAccounts.Select(x => new ExtranetSAPAccountNumber
                {
                    SAPAccountNumRecID = x.SAPAccountNumRecID,
                    AccountID = x.AccountID,
                    SAPAccountNumber = x.SAPAccountNumber,
                    SAPAccountType = x.SAPAccountType,
                    OrderEntry = x.OrderEntry,
                }).ToList(),
            };
        }
    }
}
