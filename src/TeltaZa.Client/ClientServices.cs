using Blazor.Analytics;
using Blazored.LocalStorage;
using Blazored.Modal;
using Blazored.Toast;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.FeatureManagement;
using TeltaZa.Client.Code;
using TeltaZa.Client.Services.Auth;
using TeltaZa.Shared.Authorization;

namespace TeltaZa.Client;

/// <summary>
/// The client's services, registered by Program and by the tests alike.
/// </summary>
public static class ClientServices
{
    /// <param name="baseAddress">The host's base address; the client's calls are relative to it.</param>
    /// <param name="configuration">wwwroot/appsettings.json: FeatureManagement flags and settings.</param>
    public static IServiceCollection ConfigureServices(IServiceCollection services, Uri baseAddress, IConfiguration configuration)
    {
        services.TryAddSingleton(configuration);
        services.AddScoped(_ => new HttpClient { BaseAddress = baseAddress });
        services.AddBlazoredLocalStorage();
        services.AddBlazoredToast();
        services.AddBlazoredModal();
        services.AddAnalytics();
        services.AddFeatureManagement();
        services.AddAuthorizationCore(o => o.AddPolicies());
        services.AddCascadingAuthenticationState();
        services.AddScoped<AuthenticationStateProvider, BffAuthenticationStateProvider>();
        services.AddScoped<BrowserResizeService>();
        services.AddScoped<CreditAppState>();
        services.AddScoped<AppState>();
        services.AddScoped<Analytics>();
        return services;
    }
}
