/*
 * Holds one account change entry: an action, the affected account's ID, SAP number and contact
 * details, and the acting account's ID and name.
 */
namespace TeltaZa.Shared.Models.Account
{
    public class AccountChangeLog
    {
        public int Id { get; set; }
        public string Action { get; set; }
        public string SAPNumber { get; set; }
        public int AccountID { get; set; }
        public string ContactName { get; set; }
        public string Email { get; set; }
        public string Login { get; set; }
        /// <summary>
        /// CompanyName alone starts empty; the other strings stay null until set.
        /// </summary>
        public string CompanyName { get; set; } = string.Empty;
        public int ActorAccountID { get; set; }
        public string ActorName { get; set; }
        /// <summary>
        /// Nullable, so an entry can exist with no date.
        /// </summary>
        public DateTime? ActionDate { get; set; }
    }
}
