/*
 * Pairs a customer type code and description within a sales organization.
 */
namespace TeltaZa.Shared.Models.Credit
{
    public class SAPCustomerType
    {
        public string? SalesOrganization { get; set; }
        public string? CustType { get; set; }
        public string? TypeDesc { get; set; }
    }
}
