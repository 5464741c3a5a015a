/*
 * Record that pairs an ID with a customer type code and its description.
 */
namespace TeltaZa.Shared.Models.Menus
{
    public class CustomerType
    {
        public int ID { get; set; }
        public string? CustType { get; set; }
        public string? Description { get; set; }
    }
}
