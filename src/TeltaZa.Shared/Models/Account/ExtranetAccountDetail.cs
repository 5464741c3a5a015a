namespace TeltaZa.Shared.Models.Account
{
    /// <summary>
    /// The details of an extranet account and of each of its subaccounts.
    /// </summary>
    public class ExtranetAccountDetail
    {
        public AccountDetail Account { get; set; } = new();
        public List<AccountDetail> SubAccounts { get; set; } = new();
    }
}
