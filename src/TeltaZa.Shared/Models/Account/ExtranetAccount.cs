namespace TeltaZa.Shared.Models.Account
{
    /// <summary>
    /// Records a reset request for an account. Id is a Guid that identifies the request.
    /// </summary>
    public class ExtranetAccountResetPasswordRequests
    {
        public Guid Id { get; set; }
        public int AccountID { get; set; }
        /// <summary>
        /// Nullable, so a request may carry no timestamp.
        /// </summary>
        public DateTime? ResetRequestDateTime { get; set; }
    }

    public class PasswordResetResult
    {
        /// <summary>
        /// True only when the password was actually changed.
        /// </summary>
        public bool IsPasswordChanged { get; set; }
    }

    /// <summary>
    /// On the Extranet this entity is used for many different operations all tied into account setup,
    /// authentication and submissions.  You should always confirm the required properties to be set
    /// by creating an insert for the property before performing any other operations.
    /// 
    /// Required Properties: AccountTypeID, AccountLogin, AccountPassword
    /// 
    /// </summary>
    public class ExtranetAccount
    {
        /// <summary>
        /// Account ID
        /// </summary>
        public int AccountID { get; set; }

        /// <summary>
        /// Account login
        /// </summary>
        public string AccountLogin { get; set; } = string.Empty;

        /// <summary>
        /// Hashed account password
        /// </summary>
        public string AccountPassword { get; set; } = string.Empty;

        /// <summary>
        /// The account type ID assigned to the account holder.
        /// </summary>
        public int AccountTypeID { get; set; }

        /// <summary>
        /// Flag indicating that the account has been "soft" deleted and should not be displayed
        /// in queries nor allowed to login.
        /// </summary>
        public bool? AccountDisabled { get; set; }

        /// <summary>
        /// Flag indicating that the terms and conditions were accepted.
        /// </summary>
        public bool? TermsAccepted { get; set; }

        /// <summary>
        /// Date that the terms and conditions were accepted.
        /// </summary>
        public DateTime? AcceptedDate { get; set; }
    }

    /// <summary>
    /// Links an account ID to its account code.
    /// </summary>
    public class ExtranetAccountCode
    {
        public int AccountID { get; set; }
        public string AccountCode { get; set; } = string.Empty;
    }

    public class ExtranetAccountType
    {
        public int AccountTypeID { get; set; }
        public string AccountType { get; set; } = string.Empty;
    }

    /// <summary>
    /// LoginSite flags a site that accepts logins.
    /// </summary>
    public class ExtranetSite
    {
        public string SiteID { get; set; }
        public string SiteName { get; set; }
        public string Division { get; set; }
        public string RootFolder { get; set; }
        public bool LoginSite { get; set; }
    }
}
