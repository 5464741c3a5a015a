/*
 * Simple ID and display Name pair for a site.
 */
namespace TeltaZa.Shared.Models.Account
{
    public class SiteName
    {
        public string ID { get; set; }
        public string Name { get; set; }
    }
}
