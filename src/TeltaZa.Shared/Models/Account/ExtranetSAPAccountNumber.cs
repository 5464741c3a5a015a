/*
 * Holds an extranet AccountID with one SAPAccountNumber; OrderEntry is nullable but defaults to
 * false.
 */
namespace TeltaZa.Shared.Models.Account
{
    public class ExtranetSAPAccountNumber
    {
        public int SAPAccountNumRecID { get; set; }
        public int AccountID { get; set; }
        public string SAPAccountNumber { get; set; }
        public string SAPAccountType { get; set; }
        public bool? OrderEntry { get; set; } = false;
    }
}
