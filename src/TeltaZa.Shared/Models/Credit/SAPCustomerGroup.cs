/*
 * Pairs a customer group code with its description.
 */
namespace TeltaZa.Shared.Models.Credit
{
    public class SAPCustomerGroup
    {
        public string? CustomerGrp { get; set; }
        public string? GrpDesc { get; set; }
    }
}
