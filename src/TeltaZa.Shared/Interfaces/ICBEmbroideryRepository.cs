using TeltaZa.Shared.Models.Logos;

namespace TeltaZa.Shared.Interfaces
{
    /// <summary>
    /// Interface for all embroidery procedures that access the embroidery database
    /// </summary>
    public interface ICBEmbroideryRepository
    {
        /// <summary>
        /// Retrieves all logos for the given SAP account number
        /// </summary>
        Task<List<StoredLogo>> GetLogosForSAPAccount(string SAPNumber);
        /// <summary>
        /// Searches all of the logos returned in the database matching the SAP number
        /// </summary>
        Task<List<SAPAccountLogo>> SearchLogosAsync(System.Security.Claims.ClaimsPrincipal User, string SAPAccountNumber, string LogoNumber, string LogoDescription);
    }
}
