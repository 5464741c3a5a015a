using System.Net.Http.Json;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Authorization;
using TeltaZa.Shared.Models.Account;

namespace TeltaZa.Client.Code;

/// <summary>
/// The signed-in user's customer accounts and the one the user orders for now. Signed out, the
/// current account is the guest account. The chosen account's SAP number is kept in local storage.
/// Both OnCustomerAccountChanged and OnCustomerAccountChangedAsync fire on every change, the
/// first load included.
/// </summary>
public class CustomerAccountState
{
    private const string CurrentAccountKey = "CurrentCustomerAccount";

    private readonly ILocalStorageService _localStorage;
    private readonly HttpClient _httpClient;
    private readonly AuthenticationStateProvider _authenticationStateProvider;
    private CustomerAccount _current = new();

    public event Action? OnCustomerAccountChanged;
    public event Func<Task>? OnCustomerAccountChangedAsync;

    public CustomerAccountState(ILocalStorageService localStorage, HttpClient httpClient, AuthenticationStateProvider authenticationStateProvider)
    {
        _localStorage = localStorage;
        _httpClient = httpClient;
        _authenticationStateProvider = authenticationStateProvider;
    }

    public bool AccountIsLoggedIn { get; private set; }
    /// <summary>The extranet account id ("sub" claim); null when signed out.</summary>
    public int? AccountID { get; private set; }
    /// <summary>The user's id claim; null when signed out.</summary>
    public string? UserId { get; private set; }
    public List<CustomerAccount> CustomerAccounts { get; private set; } = new();

    /// <summary>Signed in and the current account may order.</summary>
    public bool CanOrder => AccountIsLoggedIn && _current.AllowOrder;

    /// <summary>Currency of the current account's sales org, as "USD $" or "CAD $".</summary>
    public string currency => _current.SalesOrg == "1010" ? "CAD $" : "USD $";

    public CustomerAccount GetCurrentCustomerAccount() => _current;

    public async Task InitializeAsync()
    {
        var user = (await _authenticationStateProvider.GetAuthenticationStateAsync()).User;
        AccountIsLoggedIn = user.Identity?.IsAuthenticated == true;
        AccountID = int.TryParse(user.FindFirst("sub")?.Value, out var id) ? id : null;
        UserId = user.FindFirst("id")?.Value;
        CustomerAccounts = new();
        if (AccountIsLoggedIn)
        {
            var response = await _httpClient.GetAsync("account/CustomerAccounts");
            if (response.IsSuccessStatusCode)
                CustomerAccounts = await response.Content.ReadFromJsonAsync<List<CustomerAccount>>() ?? new();
        }
        var stored = await _localStorage.GetItemAsync<string>(CurrentAccountKey);
        _current = CustomerAccounts.FirstOrDefault(a => a.SAPCustomerNumber == stored)
            ?? CustomerAccounts.FirstOrDefault()
            ?? new CustomerAccount();
        await NotifyChangedAsync();
    }

    /// <summary>Makes another of the user's accounts the current one.</summary>
    public async Task SetCurrentCustomerAccountAsync(string sapCustomerNumber)
    {
        var account = CustomerAccounts.FirstOrDefault(a => a.SAPCustomerNumber == sapCustomerNumber);
        if (account is null || account == _current)
            return;
        _current = account;
        await _localStorage.SetItemAsync(CurrentAccountKey, sapCustomerNumber);
        await NotifyChangedAsync();
    }

    private async Task NotifyChangedAsync()
    {
        OnCustomerAccountChanged?.Invoke();
        if (OnCustomerAccountChangedAsync is not null)
            foreach (var handler in OnCustomerAccountChangedAsync.GetInvocationList().Cast<Func<Task>>())
                await handler();
    }
}
