/*
 * Shapes a payment response with an account id, a message and a status. It also carries an
 * optional Transaction and an optional PaymentMethod that holds card details such as the last four
 * digits, token, holder name and expiry.
 */
using System.Text.Json.Serialization;

namespace TeltaZa.Shared.Models.Credit
{
    public class CreditAppDetailsResp
    {
        public int accountid { get; set; }

        public string? message { get; set; }

        public string? status { get; set; }

        public Transaction? transaction { get; set; }

        public PaymentMethod? paymentmethod { get; set; }

    }

    public class PaymentMethod
    {
        public int paymentmethodid { get; set; }

        public string? type { get; set; }

        public string? last4 { get; set; }

        public string? tokenid { get; set; }

        public string? firstname { get; set; }

        public string? lastname { get; set; }

        /// <summary>
        /// Expiry month and year are strings, so a leading zero is kept as written.
        /// </summary>
        public string? expirationmonth { get; set; }

        public string? expirationyear { get; set; }
    }
}
