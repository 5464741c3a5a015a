// Part of the stand-in backend: what the rep tools send while the server runs — the billing
// document copies mailed on request and the program requests submitted. One instance per host (DI
// singleton); starts empty.
using TeltaZa.Shared.Models.MiscForms;

namespace ApiServer.Store;

public class RepToolsStore
{
    public List<DocumentMail> DocumentMails { get; } = new();
    public List<ProgramRequest> ProgramRequests { get; } = new();
}

/// <summary>Billing document copies (10-digit numbers) of an SAP account mailed to Email.</summary>
public record DocumentMail(string Account, List<string> Documents, string Email, string RequestedBy);
