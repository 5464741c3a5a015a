namespace TeltaZa.Shared.Models.Addresses;

/// <summary>
/// An address the validation service suggests instead of the one entered.
/// </summary>
public class Candidate
{
    public AddressKey AddressKeyFormat { get; set; } = new();
    public AddressClassification AddressClassification { get; set; } = new();
}
