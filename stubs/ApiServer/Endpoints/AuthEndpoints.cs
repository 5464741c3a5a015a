// Sign-in stand-in (the real sign-in service is not rebuilt): a page to choose one of the seeded
// logins, an auth cookie, the signed-in user's claims at /bff/user and sign-out at /bff/logout.
using System.Net;
using System.Security.Claims;
using ApiServer.Store;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;

namespace ApiServer.Endpoints;

public static class AuthEndpoints
{
    public static void Map(WebApplication app)
    {
        app.MapGet("/bff/login", (string? returnUrl, CoreStore store) =>
        {
            var target = WebUtility.HtmlEncode(LocalUrl(returnUrl));
            var choices = string.Concat(store.Logins.Select(l =>
                $"<li><button name=\"login\" value=\"{WebUtility.HtmlEncode(l.Login)}\">{WebUtility.HtmlEncode(l.Name)}</button> {WebUtility.HtmlEncode(l.Role)}</li>"));
            return Results.Content(
                $"<!DOCTYPE html><html><head><title>Sign in</title></head><body><h1>Sign in (stand-in)</h1>" +
                $"<form method=\"post\" action=\"/bff/login\"><input type=\"hidden\" name=\"returnUrl\" value=\"{target}\"><ul>{choices}</ul></form></body></html>",
                "text/html");
        });

        app.MapPost("/bff/login", async (HttpContext context, CoreStore store) =>
        {
            var form = await context.Request.ReadFormAsync();
            var user = store.FindLogin(form["login"].ToString());
            if (user is null)
                return Results.BadRequest("Unknown login.");
            var claims = new List<Claim>
            {
                new("sub", user.AccountID.ToString()),
                new("id", user.AccountID.ToString()),
                new("name", user.Name),
                new("email", user.Email),
                new("role", user.Role),
            };
            var identity = new ClaimsIdentity(claims, CookieAuthenticationDefaults.AuthenticationScheme, "name", "role");
            await context.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme, new ClaimsPrincipal(identity));
            return Results.Redirect(LocalUrl(form["returnUrl"]));
        });

        app.MapGet("/bff/user", (HttpContext context) =>
            context.User.Identity?.IsAuthenticated == true
                ? Results.Json(context.User.Claims.Select(c => new { type = c.Type, value = c.Value })
                    .Append(new { type = "bff:logout_url", value = "/bff/logout" }))
                : Results.Unauthorized());

        app.MapGet("/bff/logout", async (HttpContext context) =>
        {
            await context.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
            return Results.Redirect("/");
        });
    }

    /// <summary>Only paths of this site are followed after sign-in.</summary>
    private static string LocalUrl(string? url) =>
        !string.IsNullOrEmpty(url) && url.StartsWith('/') && !url.StartsWith("//") && !url.StartsWith("/\\") ? url : "/";
}
