using System.Net;
using System.Net.Http.Json;
using TeltaZa.Shared.Authorization;

namespace TeltaZa.Tests.Server;

public class SignInTests
{
    private record ClaimDto(string type, string value);

    [Theory]
    [InlineData(ServerFactory.Admin, RoleType.Admin, "1001")]
    [InlineData(ServerFactory.SalesRep, RoleType.SalesRep, "1002")]
    [InlineData(ServerFactory.Customer, RoleType.Customer, "1003")]
    public async Task SignInShowsTheLoginsClaimsAndSignOutEndsThem(string login, string role, string accountId)
    {
        using var server = new ServerFactory();
        var client = server.SignedOutClient();
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("/bff/user")).StatusCode);

        var page = await client.GetStringAsync("/bff/login?returnUrl=%2Fproducts%3Fq%3Dtee");
        Assert.Contains($"value=\"{login}\"", page);
        var signIn = await client.PostAsync("/bff/login", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["login"] = login,
            ["returnUrl"] = "/products?q=tee",
        }));
        Assert.Equal("/products?q=tee", signIn.Headers.Location?.OriginalString);

        var claims = await client.GetFromJsonAsync<List<ClaimDto>>("/bff/user");
        Assert.Contains(new ClaimDto("role", role), claims!);
        Assert.Contains(new ClaimDto("sub", accountId), claims!);
        Assert.Contains(claims!, c => c.type == "bff:logout_url");

        var signOut = await client.GetAsync("/bff/logout");
        Assert.Equal("/", signOut.Headers.Location?.OriginalString);
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("/bff/user")).StatusCode);
    }
}
