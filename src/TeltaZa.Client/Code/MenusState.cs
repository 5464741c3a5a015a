using System.Net.Http.Json;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Authorization;
using TeltaZa.Shared.Models.Menus;

namespace TeltaZa.Client.Code;

/// <summary>
/// The site menu for the current user and customer account: top-level nodes with their children,
/// as the server filters them by the account's sales org, customer group and type, the user's
/// type and the nodes' dates. Reloaded whenever the customer account changes.
/// </summary>
public class MenusState
{
    private readonly ILocalStorageService _localStorage;
    private readonly HttpClient _httpClient;
    private readonly AuthenticationStateProvider _authenticationStateProvider;
    private readonly AppState _appState;
    private bool _isInitialized;

    public event Action? OnMenusChanged;

    public MenusState(ILocalStorageService localStorage, HttpClient httpClient, AuthenticationStateProvider authenticationStateProvider, AppState appState)
    {
        _localStorage = localStorage;
        _httpClient = httpClient;
        _authenticationStateProvider = authenticationStateProvider;
        _appState = appState;
    }

    public List<MenuNode> Menus { get; private set; } = new();

    public async Task InitializeAsync()
    {
        if (_isInitialized)
            return;
        _isInitialized = true;
        _appState.CustomerAccountState.OnCustomerAccountChangedAsync += LoadMenusAsync;
        await LoadMenusAsync();
    }

    public async Task LoadMenusAsync()
    {
        var account = _appState.CustomerAccountState.GetCurrentCustomerAccount();
        var response = await _httpClient.GetAsync(
            $"api/Menu/User?SalesOrg={Uri.EscapeDataString(account.SalesOrg)}&CustomerGroup={account.CustomerGroup}&CustomerType={account.CustomerType}");
        Menus = response.IsSuccessStatusCode
            ? await response.Content.ReadFromJsonAsync<List<MenuNode>>() ?? new()
            : new();
        OnMenusChanged?.Invoke();
    }
}
