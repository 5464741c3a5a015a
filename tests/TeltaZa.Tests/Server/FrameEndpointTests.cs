using System.Net;
using System.Net.Http.Json;
using TeltaZa.Shared.Models.Menus;

namespace TeltaZa.Tests.Server;

public class FrameEndpointTests
{
    private static async Task<List<string>> MenuTitles(HttpClient client, string account)
    {
        var menus = await client.GetFromJsonAsync<List<MenuNode>>("/api/Menu/User?" + account);
        return menus!.SelectMany(m => m.ChildNodes.Prepend(m)).Select(m => m.NodeTitle).ToList();
    }

    [Fact]
    public async Task MenuFollowsTheNodesAudienceListsAndDates()
    {
        using var server = new ServerFactory();
        var guest = await MenuTitles(server.SignedOutClient(), "SalesOrg=1010&CustomerGroup=10&CustomerType=110");
        Assert.Contains("Become a Reseller", guest);
        Assert.DoesNotContain("My Account", guest);
        // A guest is a guest whatever account it names; the 2020 node has expired.
        Assert.DoesNotContain("Canada Specials", guest);
        Assert.DoesNotContain("Holiday Gifts 2020", guest);

        var rep = await server.SignedInClientAsync(ServerFactory.SalesRep);
        var canadian = await MenuTitles(rep, "SalesOrg=1010&CustomerGroup=10&CustomerType=110");
        Assert.Contains("Canada Specials", canadian);
        Assert.Contains("Rep Tools", canadian);
        Assert.DoesNotContain("Manage", canadian);
        Assert.DoesNotContain("Become a Reseller", canadian);
        // An account that is not the rep's own falls back to its first (US) account.
        Assert.DoesNotContain("Canada Specials", await MenuTitles(rep, "SalesOrg=1010&CustomerGroup=20&CustomerType=172"));
    }

    [Fact]
    public async Task UnknownContentPageAndNodeListAnswerNotFound()
    {
        using var server = new ServerFactory();
        var client = server.SignedOutClient();
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/pages/content?path=nowhere")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/pages/PageNodes/nowhere")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/api/pages/content?path=About")).StatusCode);
    }
}
