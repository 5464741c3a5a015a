/*
 * A plain login and email pair, both null until assigned.
 */
namespace TeltaZa.Shared.Models.Account
{
    public class AccountLoginEmail
    {
        public string Login { get; set; }
        public string Email { get; set; }
    }
}
