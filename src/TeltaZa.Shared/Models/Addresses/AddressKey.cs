namespace TeltaZa.Shared.Models.Addresses;

/// <summary>
/// An address as the address-validation service reads and suggests it: street lines, state
/// (PoliticalDivision1), city (PoliticalDivision2), zip and its extension, country.
/// </summary>
public class AddressKey
{
    public string? BuildingName { get; set; }
    public List<string> AddressLine { get; set; } = new();
    public string PoliticalDivision1 { get; set; } = string.Empty;
    public string PoliticalDivision2 { get; set; } = string.Empty;
    public string PostcodePrimaryLow { get; set; } = string.Empty;
    public string PostcodeExtendedLow { get; set; } = string.Empty;
    public string Region { get; set; } = string.Empty;
    public string CountryCode { get; set; } = string.Empty;
}
