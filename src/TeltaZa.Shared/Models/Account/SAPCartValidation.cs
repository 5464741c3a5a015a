/*
 * Check results for one customer number, and a wrapper pairing an account record with them.
 */
namespace TeltaZa.Shared.Models.Account
{
    public class SAPCartValidation
    {
        public string SAPCustomerNumber { get; set; } = null!;
        public bool InSAPCustomerMaster { get; set; }
        public bool HasCustomerType { get; set; }
        public bool HasPricing { get; set; }
        public bool InGlobalBlockList { get; set; }

        /// <summary>
        /// All three checks must pass and the block flag must be clear; any single failure gives
        /// false.
        /// </summary>
        public bool HasCart => InSAPCustomerMaster && HasCustomerType && HasPricing && !InGlobalBlockList;
    }

    public class AccountWithValidation
    {
        public ExtranetSAPAccountNumber Account { get; set; } = null!;
        public SAPCartValidation CartValidation { get; set; } = null!;
    }
}
