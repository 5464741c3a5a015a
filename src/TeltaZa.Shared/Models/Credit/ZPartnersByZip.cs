/*
 * Maps a zip code and customer group to a business partner, with its partner function, state and
 * sales office; CreditObject.repRes holds a list of these.
 */
namespace TeltaZa.Shared.Models.Credit
{
    public class ZPartnersByZip
    {
        public string? ZipCode { get; set; }

        public string? CustomerGrp { get; set; }

        public string? PartnerFunction { get; set; }
        public string? BusinessPartnerNumber { get; set; }
        public string? BusinessPartnerName { get; set; }
        public string? StateAbbr { get; set; }
        public string? SalesOffice { get; set; }
    }
}
