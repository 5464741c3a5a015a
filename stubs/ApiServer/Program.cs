// Stand-in backend for the TeltaZa client (the real backend, its sign-in service and the ERP behind
// it are not part of this code). It serves the built client and answers the client's calls from an
// in-memory store. Each area adds one static class in namespace ApiServer.Endpoints with
// `public static void AddServices(IServiceCollection)` and/or `public static void Map(WebApplication)`;
// both are found and called here.
using System.Reflection;
using ApiServer.Store;
using Microsoft.AspNetCore.Authentication.Cookies;
using TeltaZa.Shared.Authorization;

var builder = WebApplication.CreateBuilder(args);
// Serve the referenced client's wwwroot and framework files in every environment, not only Development.
builder.WebHost.UseStaticWebAssets();
// Property names as the models spell them: some client calls deserialize case-sensitively.
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
builder.Services.AddSingleton(_ => CoreStore.Load());
builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
    .AddCookie(o =>
    {
        o.Events.OnRedirectToLogin = c => { c.Response.StatusCode = StatusCodes.Status401Unauthorized; return Task.CompletedTask; };
        o.Events.OnRedirectToAccessDenied = c => { c.Response.StatusCode = StatusCodes.Status403Forbidden; return Task.CompletedTask; };
    });
builder.Services.AddAuthorization(o => o.AddPolicies());

var areas = typeof(Program).Assembly.GetTypes()
    .Where(t => t.Namespace == "ApiServer.Endpoints" && t.IsAbstract && t.IsSealed && !t.IsNested)
    .OrderBy(t => t.Name)
    .ToList();
foreach (var area in areas)
    area.GetMethod("AddServices", BindingFlags.Public | BindingFlags.Static, [typeof(IServiceCollection)])
        ?.Invoke(null, [builder.Services]);

var app = builder.Build();
app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
app.UseRouting();
app.UseAuthentication();
app.UseAuthorization();

foreach (var area in areas)
    area.GetMethod("Map", BindingFlags.Public | BindingFlags.Static, [typeof(WebApplication)])
        ?.Invoke(null, [app]);

// Unknown server paths answer 404; every other path is a client route.
foreach (var prefix in new[] { "api", "apis", "account", "bff" })
    app.MapFallback(prefix + "/{**rest}", () => Results.NotFound());
app.MapFallbackToFile("index.html");

app.Run();

public partial class Program { }
