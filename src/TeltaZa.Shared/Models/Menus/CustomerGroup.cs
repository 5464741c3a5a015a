/*
 * Record that pairs an ID with a customer group code and its description.
 */
namespace TeltaZa.Shared.Models.Menus
{
    public class CustomerGroup
    {
        public int ID { get; set; }
        public string? CustomerGrp { get; set; }
        public string? Description { get; set; }
    }
}
