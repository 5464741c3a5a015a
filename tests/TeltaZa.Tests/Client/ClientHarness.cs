using Blazored.Modal;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using TeltaZa.Client;
using TeltaZa.Client.Shared;
using TeltaZa.Tests.Server;

namespace TeltaZa.Tests.Client;

/// <summary>
/// A bunit context with the client's own services (ClientServices.ConfigureServices, as Program
/// registers them), whose HttpClient calls an in-process stand-in server, signed out or signed in
/// as one of its logins. JS interop is loose: every call answers its default. Use it with
/// `await using` (some client services dispose asynchronously).
/// </summary>
public sealed class ClientHarness : BunitContext
{
    public ServerFactory Server { get; }

    private ClientHarness(ServerFactory server, HttpClient client)
    {
        Server = server;
        JSInterop.Mode = JSRuntimeMode.Loose;
        var configuration = new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "wwwroot", "appsettings.json"), optional: false)
            .Build();
        // bunit's stand-ins for these would keep the client's own registrations out.
        Services.RemoveAll<IAuthorizationService>();
        Services.RemoveAll<IAuthorizationPolicyProvider>();
        Services.RemoveAll<AuthenticationStateProvider>();
        ClientServices.ConfigureServices(Services, client.BaseAddress!, configuration);
        Services.AddScoped(_ => client);
    }

    /// <summary>Whether disposing this context stops its server (not one it shares with another).</summary>
    private bool ownsServer = true;

    /// <param name="login">A seeded login (ServerFactory.Admin, SalesRep, Customer), or null for signed out.</param>
    /// <param name="sharedServer">Another context's server, for a fresh start of the app against it.</param>
    public static async Task<ClientHarness> CreateAsync(string? login = null, ServerFactory? sharedServer = null)
    {
        var server = sharedServer ?? new ServerFactory();
        var client = login is null ? server.SignedOutClient() : await server.SignedInClientAsync(login);
        return new ClientHarness(server, client) { ownsServer = sharedServer is null };
    }

    /// <summary>
    /// Renders the page inside its layout (its [Layout], else MainLayout) and the modal host, as
    /// the router would, with the given route or component parameters.
    /// </summary>
    public IRenderedComponent<CascadingBlazoredModal> RenderPage<TPage>(IReadOnlyDictionary<string, object?>? parameters = null)
        where TPage : IComponent
    {
        var layout = typeof(TPage).GetCustomAttributes(typeof(LayoutAttribute), true).OfType<LayoutAttribute>().FirstOrDefault()?.LayoutType
            ?? typeof(MainLayout);
        RenderFragment page = b =>
        {
            b.OpenComponent<TPage>(0);
            foreach (var (name, value) in parameters ?? new Dictionary<string, object?>())
                b.AddComponentParameter(1, name, value);
            b.CloseComponent();
        };
        return Render<CascadingBlazoredModal>(modal => modal.AddChildContent<LayoutView>(view => view
            .Add(v => v.Layout, layout)
            .Add(v => v.ChildContent, page)));
    }

    protected override async ValueTask DisposeAsyncCore()
    {
        await base.DisposeAsyncCore();
        if (ownsServer)
            await Server.DisposeAsync();
    }
}
