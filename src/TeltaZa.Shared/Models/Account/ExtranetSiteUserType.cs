/*
 * Two shapes for site user types: a keyed per-site record with SiteID, and a plain Id and Name
 * pair.
 */
namespace TeltaZa.Shared.Models.Account
{
    public class ExtranetSiteUserType
    {
        public int SiteUserTypeKey { get; set; }
        public int SiteUserTypeID { get; set; }
        public string SiteID { get; set; }
        public string SiteUserType { get; set; }
    }


    public class SiteUserType
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
