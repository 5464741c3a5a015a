/*
 * Name, number and address strings for an order account, all defaulting to empty.
 */
namespace TeltaZa.Shared.Models.Account
{
    public class OrderAccount
    {
        public string Name { get; set; } = string.Empty;
        public string Number { get; set; } = string.Empty;
        public string Address { get; set; } = string.Empty;
    }
}
