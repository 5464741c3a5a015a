/*
 * Carries a payment transaction's result: merchant and transaction ids, return code and
 * description, authorization code, the date as text, a decimal amount and a currency string.
 */
namespace TeltaZa.Shared.Models.Credit
{
    public class Transaction
    {
        public string? merchantid { get; set; }

        public string? returncode { get; set; }

        public string? returndescription { get; set; }

        public string? pgtransactionid { get; set; }

        public string? paymenttransactionid { get; set; }

        public string? authorizationcode { get; set; }

        public string? transactiondate { get; set; }

        public decimal transactionamount { get; set; }

        public string? currencya { get; set; }
    }
}
