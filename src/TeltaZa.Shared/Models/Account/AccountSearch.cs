/*
 * Account search data: AccountSearchForm carries the criteria as text plus a login state,
 * AccountSearchView is one flat result row, and SAPAccountSearchResult groups child logins under
 * one SAP number. SAPAccountSearchResultsPaginated pairs a page of those groups with the counts of
 * PaginatedResults, whose NumberOfPages is the only computed value.
 */
using System.Linq.Expressions;

namespace TeltaZa.Shared.Models.Account
{
    public class PaginatedResults
    {
        public int PageNumber { get; set; }
        /// <summary>
        /// Must be above zero for NumberOfPages to give a usable page count.
        /// </summary>
        public int RowsPerPage { get; set; }
        /// <summary>
        /// With 0 results NumberOfPages is 0, since 0 divided by any positive page size rounds up
        /// to 0.
        /// </summary>
        public int NumberOfResults { get; set; }
        /// <summary>
        /// Rounds up, so a partial last page counts as a page: 45 results at 20 per page gives 3
        /// pages.
        /// </summary>
        public int NumberOfPages
        {
            get
            {
                // The double cast keeps the fraction; integer division would turn 45 / 20 into 2
                // before Ceiling could round it up to 3.
                return (int)Math.Ceiling((double)NumberOfResults / RowsPerPage);
            }
        }
    }

    public class AccountSearchForm
    {
        public string Login { get; set; } = string.Empty;
        public string AccountName { get; set; } = string.Empty;
        public string SAPNumber { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string RewardsID { get; set; } = string.Empty;
        public string AccountID { get; set; } = string.Empty;
        /// <summary>
        /// Searches default to active logins only.
        /// </summary>
        public LoginState LoginState { get; set; } = LoginState.Active;
        public string UserType { get; set; } = string.Empty;
    }

    public class AccountSearchView
    {
        public int AccountID { get; set; }
        public string AccountLogin { get; set; } = string.Empty;
        public string AccountPassword { get; set; } = string.Empty;
        public string AccountName { get; set; } = string.Empty;
        public string AccountContact { get; set; } = string.Empty;
        public string AccountEmail { get; set; } = string.Empty;
        public string AccountPhone { get; set; } = string.Empty;
        public string AccountFax { get; set; } = string.Empty;
        public string AccountCell { get; set; } = string.Empty;
        public int? AccountSalesType { get; set; }
        public int AccountTypeID { get; set; }
        public string AccountType { get; set; } = string.Empty;
        public string NTLogin { get; set; } = string.Empty;
        public int? RegistrationID { get; set; }
        public string AccountCode { get; set; } = string.Empty;
        public string SAPAccountNumber { get; set; } = string.Empty;
        /// <summary>
        /// Starts false, but stays nullable so a row can still carry no value.
        /// </summary>
        public bool? AccountDisabled { get; set; } = false;
    }

    public class SAPChildAccount
    {
        public int ID { get; set; }
        /// <summary>
        /// FullName and Login have no initializer, so unlike the strings in AccountSearchView they
        /// can be null.
        /// </summary>
        public string FullName { get; set; }
        public string Login { get; set; }
        public bool Disabled { get; set; }
    }

    public class SAPAccountSearchResult
    {
        public string SAPNumber { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Not initialized, so this list may be null when a result is built without children.
        /// </summary>
        public List<SAPChildAccount> ChildAccounts { get; set; }
    }

    /// <summary>
    /// Paging values are inherited; Data holds only the current page.
    /// </summary>
    public class SAPAccountSearchResultsPaginated : PaginatedResults
    {
        /// <summary>
        /// Starts as an empty list, so an empty page enumerates without a null check, unlike
        /// ChildAccounts.
        /// </summary>
        public List<SAPAccountSearchResult> Data { get; set; } = new List<SAPAccountSearchResult>();
    }
}
