/*
 * Mirrors the nesting of the validation service's answer: the status code and AddressStatus sit
 * under Response.ResponseStatus, beside the classification and any suggested candidates.
 */
namespace TeltaZa.Shared.Models.Addresses;

/// <summary>
/// The validation service's answer: status "1" means it could check the address.
/// </summary>
public class AddressValidationResponse
{
    public XAVResponse XAVResponse { get; set; } = new();
}

public class XAVResponse
{
    public XAVResponseInfo Response { get; set; } = new();
    public AddressClassification AddressClassification { get; set; } = new();
    /// <summary>
    /// Starts empty, like every nested object here, so code can walk the answer without null
    /// checks.
    /// </summary>
    public List<Candidate> Candidate { get; set; } = new();
}

public class XAVResponseInfo
{
    public XAVResponseStatus ResponseStatus { get; set; } = new();
}

public class XAVResponseStatus
{
    public string Code { get; set; } = string.Empty;
    public AddressStatus AddressStatus { get; set; }
}
