using System.Net.Http.Json;
using Blazored.LocalStorage;
using TeltaZa.Shared.Models.Cart;
using TeltaZa.Shared.Models.Credit;
using TeltaZa.Shared.Models.General;

namespace TeltaZa.Client.Code;

/// <summary>
/// The credit application being filled in, kept in local storage so it survives a reload and the
/// round trip through the card-entry page, with the applicant's answers to the terms. Card entry
/// is a payment page at VerifyUrl; after it, GetCreditCardData reads back the card it stored.
/// </summary>
public class CreditAppState
{
    private const string CreditObjectKey = "CreditAppObject";
    private const string TermsKeyPrefix = "CreditAppTerms_";

    private readonly ILocalStorageService _localStorage;
    private readonly HttpClient _httpClient;

    public event Action? OnCreditAppStateChanged;

    public CreditAppState(ILocalStorageService localStorage, HttpClient httpClient)
    {
        _localStorage = localStorage;
        _httpClient = httpClient;
    }

    public CreditObject creditObject { get; set; } = new();

    /// <summary>The card-entry page for the current request, or empty.</summary>
    public string VerifyUrl { get; private set; } = string.Empty;

    public async Task InitializeAsync()
    {
        creditObject = await _localStorage.GetItemAsync<CreditObject>(CreditObjectKey) ?? new CreditObject();
    }

    /// <summary>Stores creditObject; with notify, tells the subscribers it changed.</summary>
    public async Task SetCreditAppObject(bool notify)
    {
        await _localStorage.SetItemAsync(CreditObjectKey, creditObject);
        if (notify)
            OnCreditAppStateChanged?.Invoke();
    }

    public async Task<bool> GetTermsAgreed(string terms) =>
        await _localStorage.GetItemAsync<bool>(TermsKeyPrefix + terms);

    public Task SetTermsAgreed(string terms, bool agreed) =>
        _localStorage.SetItemAsync(TermsKeyPrefix + terms, agreed).AsTask();

    /// <summary>Starts a new card-entry request and points VerifyUrl at its page.</summary>
    public async Task RefreshCreditAppToken()
    {
        var response = await _httpClient.GetFromJsonAsync<ApiResponseResult<SSOResp>>($"/apis/SnapAPI/creditapp/reqID/{creditObject.country_billToCountry}");
        if (response is null || !response.Success || string.IsNullOrEmpty(response.Result?.requestid))
        {
            Console.WriteLine("Error getting card entry request: " + response?.Message);
            VerifyUrl = string.Empty;
            return;
        }
        creditObject.cc_ReqNum = response.Result.requestid;
        VerifyUrl = await _httpClient.GetStringAsync("/api/Site/PayUrl") + response.Result.requestid;
        await SetCreditAppObject(false);
    }

    /// <summary>Reads the card stored for the current request into creditObject.</summary>
    public async Task GetCreditCardData()
    {
        if (string.IsNullOrEmpty(creditObject.cc_ReqNum))
            return;
        var response = await _httpClient.GetFromJsonAsync<ApiResponseResult<CreditAppDetailsResp>>($"/apis/SnapAPI/creditapp/details/{creditObject.cc_ReqNum}");
        var card = response?.Result?.paymentmethod;
        if (response is null || !response.Success || card is null)
            return;
        creditObject.cc_Type = card.type ?? string.Empty;
        creditObject.cc_Token = card.tokenid ?? string.Empty;
        creditObject.cc_Expire = $"{card.expirationmonth}/{card.expirationyear}";
        creditObject.cc_Name = $"{card.firstname} {card.lastname}".Trim();
        await SetCreditAppObject(true);
    }

    public async Task RemoveCard()
    {
        creditObject.cc_ReqNum = string.Empty;
        creditObject.cc_Type = string.Empty;
        creditObject.cc_Token = string.Empty;
        creditObject.cc_Expire = string.Empty;
        creditObject.cc_Name = string.Empty;
        VerifyUrl = string.Empty;
        await SetCreditAppObject(true);
    }
}
