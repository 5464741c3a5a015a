/*
 * Pairs a rep name with an SAPAccountNumber; both default to empty.
 */
namespace TeltaZa.Shared.Models.Account
{
    public class RepAccount
    {
        public string RepName { get; set; } = string.Empty;
        public string SAPAccountNumber { get; set; } = string.Empty;
    }
}
