/*
 * Links a customer type to its SAP code, customer group and sales office.
 */
namespace TeltaZa.Shared.Models.Credit
{
    public class ResellerCategory
    {
        public string? CustomerType { get; set; }
        public string? SapCode { get; set; }
        public string? CustomerGroup { get; set; }
        public string? SalesOffice { get; set; }
        
    }
}
