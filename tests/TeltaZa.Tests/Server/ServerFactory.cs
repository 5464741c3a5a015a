using System.Net;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.Mvc.Testing.Handlers;
using Microsoft.Extensions.DependencyInjection;

namespace TeltaZa.Tests.Server;

/// <summary>
/// Runs the stand-in server (stubs/ApiServer) in-process with a fresh seeded store per instance,
/// and hands out HttpClients into it, signed out or signed in through the sign-in stand-in.
/// </summary>
public class ServerFactory : WebApplicationFactory<Program>
{
    public const string Admin = "admin";
    public const string SalesRep = "salesrep";
    public const string Customer = "customer";

    /// <summary>A signed-out client that keeps cookies and does not follow redirects.</summary>
    public HttpClient SignedOutClient() =>
        CreateDefaultClient(new Uri("http://localhost"), new LikeTheBrowsersFetch(), new CookieContainerHandler());

    /// <summary>
    /// Sends a page's call as the browser's fetch does: never answered within the work of the
    /// render that made it, and handled off the renderer's thread (else the cookie handler and the
    /// in-process server's client handler take the renderer's context for their continuations,
    /// and the answer is read on it).
    /// </summary>
    private sealed class LikeTheBrowsersFetch : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            await Task.Yield();
            return await Task.Run(() => base.SendAsync(request, cancellationToken), cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>A client carrying the sign-in cookie of a seeded login (see Data/seed.json).</summary>
    public async Task<HttpClient> SignedInClientAsync(string login)
    {
        var client = SignedOutClient();
        var response = await client.PostAsync("/bff/login", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["login"] = login,
            ["returnUrl"] = "/",
        }));
        if (response.StatusCode != HttpStatusCode.Redirect)
            throw new InvalidOperationException($"Sign-in as '{login}' failed: {response.StatusCode}");
        return client;
    }

    /// <summary>A service of the running server, e.g. its CoreStore.</summary>
    public T Get<T>() where T : notnull => Services.GetRequiredService<T>();
}
