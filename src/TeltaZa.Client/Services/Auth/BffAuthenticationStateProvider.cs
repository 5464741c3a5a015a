using System.Net.Http.Json;
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;

namespace TeltaZa.Client.Services.Auth;

/// <summary>
/// The signed-in user as the host's backend-for-frontend reports it: the claims at bff/user,
/// with "name" and "role" as the name and role claim types. A failed or unauthorized call means
/// signed out. The answer is fetched once per app start; sign-in and sign-out are full page loads.
/// </summary>
public class BffAuthenticationStateProvider : AuthenticationStateProvider
{
    private static readonly AuthenticationState SignedOut = new(new ClaimsPrincipal(new ClaimsIdentity()));

    private readonly HttpClient _httpClient;
    private Task<AuthenticationState>? _state;

    public BffAuthenticationStateProvider(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public override Task<AuthenticationState> GetAuthenticationStateAsync() => _state ??= LoadAsync();

    private async Task<AuthenticationState> LoadAsync()
    {
        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, "bff/user");
            // The BFF answers 401 instead of redirecting when it sees this header.
            request.Headers.Add("X-CSRF", "1");
            var response = await _httpClient.SendAsync(request);
            if (!response.IsSuccessStatusCode)
                return SignedOut;
            var claims = await response.Content.ReadFromJsonAsync<List<ClaimRecord>>() ?? new();
            var identity = new ClaimsIdentity(claims.Select(c => new Claim(c.type, c.value)), "bff", "name", "role");
            return new AuthenticationState(new ClaimsPrincipal(identity));
        }
        catch (HttpRequestException)
        {
            return SignedOut;
        }
    }

    private record ClaimRecord(string type, string value);
}
