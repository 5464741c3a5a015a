/*
 * Record that pairs an ID with a menu user type code and its description.
 */
namespace TeltaZa.Shared.Models.Menus
{
    public class MenuUserType
    {
        public int ID { get; set; }
        public string? UserType { get; set; }
        public string? Description { get; set; }
    }
}
