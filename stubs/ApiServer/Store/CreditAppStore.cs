// Part of the stand-in backend: the credit applications submitted while the server runs, their tax
// certificate files, the captcha tokens handed out by the captcha stand-in, and the card-entry
// requests of the payment stand-in. A card-entry request has no card (unpaid) unless a test's own
// call sets one in Cards. One instance per host (DI singleton); starts empty.
using TeltaZa.Shared.Models.Credit;

namespace ApiServer.Store;

public class CreditAppStore
{
    public List<CreditApp> Applications { get; } = new();
    /// <summary>Tax certificate files by their stored name.</summary>
    public Dictionary<string, byte[]> TaxCerts { get; } = new();
    /// <summary>Captcha tokens issued and not yet used.</summary>
    public HashSet<string> CaptchaTokens { get; } = new();
    /// <summary>Card-entry requests (request id → sales org) and the card stored for one.</summary>
    public Dictionary<string, string> CardRequests { get; } = new();
    public Dictionary<string, PaymentMethod> Cards { get; } = new();

    public string IssueCaptchaToken()
    {
        var token = Guid.NewGuid().ToString("N");
        lock (this) CaptchaTokens.Add(token);
        return token;
    }

    /// <summary>True once for a token that was issued; a token is good for one application.</summary>
    public bool UseCaptchaToken(string? token)
    {
        lock (this) return token is not null && CaptchaTokens.Remove(token);
    }

    public CreditApp Add(CreditObject credit, string json)
    {
        lock (this)
        {
            var app = new CreditApp
            {
                Id = Applications.Count + 1,
                CreditAppID = credit.credit_AppID,
                CompanyName = credit.billing_companyName,
                CreditObject = json,
                Created = DateTime.Now,
                OptIn = credit.marketing_optin == "yes",
            };
            Applications.Add(app);
            return app;
        }
    }
}
