/*
 * Pairs an account with a site ID, which starts empty rather than null.
 */
namespace TeltaZa.Shared.Models.Orders
{
    public class OEAccess
    {
        public int AccountId { get; set; }
        public string SiteID { get; set; } = string.Empty;
    }
}
