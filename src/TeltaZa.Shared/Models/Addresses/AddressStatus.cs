namespace TeltaZa.Shared.Models.Addresses;

/// <summary>
/// Whether the validation service accepted the address as entered.
/// </summary>
public enum AddressStatus
{
    Valid,
    Ambiguous,
    NoCandidates
}
