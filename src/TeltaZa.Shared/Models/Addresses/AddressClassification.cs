namespace TeltaZa.Shared.Models.Addresses;

/// <summary>
/// The kind of address; the first letter of Description is the Address.Classification code.
/// </summary>
public class AddressClassification
{
    public string Code { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
}
