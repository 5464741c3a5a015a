/*
 * Record that pairs an ID with a sales org code and its description.
 */
namespace TeltaZa.Shared.Models.Menus
{
    public class SalesOrganization
    {
        public int ID { get; set; }
        public string? SalesOrg { get; set; }
        public string? Description { get; set; }
    }
}
