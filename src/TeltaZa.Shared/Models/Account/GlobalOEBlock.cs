/*
 * Row holding a decimal RecID and one SAPAccountNumber value.
 */
namespace TeltaZa.Shared.Models.Account
{
    public class GlobalOEBlock
    {
        public decimal RecID { get; set; }
        public string SAPAccountNumber { get; set; }
    }
}
