using TeltaZa.Shared.Enums.Account;
using TeltaZa.Shared.Models.Account;
using TeltaZa.Shared.Models.Cart;
using TeltaZa.Shared.Models.Invoice;
using System.Security.Claims;

namespace TeltaZa.Shared.Interfaces
{
    public interface IAccountRepository
    {
        Task<bool> UserCanViewOrModifyAccountAsync(ClaimsPrincipal User, int TargetAccountID);
        Task<bool> EmailExistsAsync(string Email);
        /// <summary>
        /// Checks if the given parameter is used by any account as its login.
        /// </summary>
        Task<bool> LoginExistsAsync(string Login);
        /// <summary>
        /// Gets the name of the given account id
        /// </summary>
        Task<string> GetAccountName(int AccountID);
        /// <summary>
        /// Gets info about the given extranet account and all of the subaccounts
        /// If the given account does not have subaccounts the results will only have 1 value set.
        /// </summary>
        Task<ExtranetAccount> GetExtranetAccountAsync(int AccountID);
        /// <summary>
        /// Gets all of the account details of the given account and its subaccounts.
        /// </summary>
        Task<ExtranetAccountDetail> GetExtranetAccountDetailsAsync(int AccountID);
        /// <summary>
        /// Gets all account details from SAP, extranet and USA customer ID numbers.
        /// Only gets details for the parent account. extranet subaccounts are not included.
        /// </summary>
        Task<AccountDetail> GetAccountDetailAsync(ClaimsPrincipal User, int AccountID);
        /// <summary>
        /// Gets a report of all orders for the given account during the given date period
        /// </summary>
        Task<DailyOrderReport> GetDailyOrderReportAsync(string SAPAccountID, string OrdersDate);
        /// <summary>
        /// Gets all the customer accounts for the given list of sap account numbers
        /// </summary>
        List<CustomerAccount> GetCustomerAccounts(int AccountID, List<string> sapNumbers);
        /// <summary>
        /// Searches accounts for the given search form
        /// </summary>
        Task<List<AccountSearchResult>> GetAccountsAsync(AccountSearchForm Form);
        /// <summary>
        /// This is the only synchronous method that does not return a Task.
        /// </summary>
        Task<List<ExtranetAccountType>> GetAccountTypesAsync();
        /// <summary>
        /// Search SAP accounts for the given number and name.  If there is no search string, just returns all accounts.
        /// </summary>
        Task<SAPAccountSearchResultsPaginated> GetSAPAccountsAsync(ClaimsPrincipal User, string SAPAccountNumber = "", string SAPAccountName = "", int RowsPerPage = 50, int PageNumber = 1);
        /// <summary>
        /// Creates an extranet account for the user and SAP account given and creates the sub extranet accounts for each pairing of the SAP account and the CC account.
        /// </summary>
        Task<int> CreateAccountAsync(ClaimsPrincipal User, AccountDetailUploadForm Account);
        /// <summary>
        /// Sets the extranet account table with the given account values and updates all legacy site tables that are affected by the given account.
        /// </summary>
        Task ModifyAccountAsync(ClaimsPrincipal User, AccountDetailUploadForm Account);
        /// <summary>
        /// Sets the disabled state of the extranet account with the given account id.
        /// Also disables communication through templink.
        /// </summary>
        Task ModifyAccountDisabledStateAsync(int AccountID, bool Disabled);
        /// <summary>
        /// Sends the account created email with the given ParentAccount, Name and Email address.
        /// </summary>
        Task<bool> SendAccountCreatedEmailAsync(string ParentSAPAccountNumber, string AccountName, string EmailAddress, string Login, string PasswordResetUrl);
        /// <summary>
        /// Gets a list of all changes that were made for the given account id
        /// </summary>
        Task<List<AccountChangeLog>> GetAccountChangeLogAsync(int AccountID);
        /// <summary>
        /// Adds a new account log entry for the given account id
        /// </summary>
        Task<bool> UpdateAccountLogAsync(int AccountID, string ParentSAPAccountNumber, string ContactName, string Email, string Login, int ActorAccountID, string ActorName, Enums.Account.AccountLogAction Action);
        /// <summary>
        /// Checks if the email exists in the login database and returns the login details.
        /// </summary>
        /// <returns>the account and the true if the email login was found</returns>
        Task<(AccountLoginEmail, bool)> GetLoginEmailForLoginEmail(string LoginEmail);
        /// <summary>
        /// Sets a new password reset token on the given account and sends  it to the account email
        /// </summary>
        Task<SetPasswordResetResult> RequestPasswordReset(AccountLoginEmail loginEmail);
        Task<ExtranetAccountResetPasswordRequests> GetPasswordResetFromToken(string Token);
        Task<bool> SetPassword(string token, string Password);
        /// <summary>
        /// These cart operations are keyed by the extranet account id.
        /// </summary>
        Task ResetUserCartAsync(int AccountID);
        Task GetCartByAccountIDAsync(int AccountID);
    }
}
