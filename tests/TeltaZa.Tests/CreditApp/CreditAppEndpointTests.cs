using System.Net;
using System.Net.Http.Json;
using ApiServer.Store;
using TeltaZa.Shared.Models.Credit;
using Bunit;
using TeltaZa.Tests.Client;
using TeltaZa.Tests.Server;

namespace TeltaZa.Tests.CreditApp;

public class CreditAppEndpointTests
{
    private static async Task<HttpResponseMessage> SubmitAsync(HttpClient client, CreditObject credit, bool solveCaptcha = true)
    {
        if (solveCaptcha)
            credit.credit_Captcha = await (await client.PostAsync("/captcha/token", null)).Content.ReadAsStringAsync();
        return await client.PostAsJsonAsync("api/CreditApp", credit, new System.Text.Json.JsonSerializerOptions());
    }

    [Fact]
    public async Task SubmitIsCheckedAgainAndNeedsAFreshCaptcha()
    {
        await using var server = new ServerFactory();
        var client = server.SignedOutClient();

        var missing = CreditAppPageTests.Complete();
        missing.billing_city = null;
        missing.contacts_buyer_email = "not-an-email";
        var response = await SubmitAsync(client, missing);
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        var text = await response.Content.ReadAsStringAsync();
        Assert.Contains("billing_city: This field is required.", text);
        Assert.Contains("contacts_buyer_email: Please enter a valid email address.", text);

        Assert.Equal(HttpStatusCode.BadRequest, (await SubmitAsync(client, CreditAppPageTests.Complete(), solveCaptcha: false)).StatusCode);
        var credit = CreditAppPageTests.Complete();
        var ok = await SubmitAsync(client, credit);
        Assert.True(ok.IsSuccessStatusCode, await ok.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsJsonAsync("api/CreditApp", credit, new System.Text.Json.JsonSerializerOptions())).StatusCode);
        Assert.Single(server.Get<CreditAppStore>().Applications);
    }

    [Fact]
    public async Task OptInDownloadListsOnlyOptedInApplicationsInRange()
    {
        await using var server = new ServerFactory();
        var client = server.SignedOutClient();
        foreach (var (company, optIn) in new[] { ("Opted In", "yes"), ("Opted Out", "no"), ("Too Old", "yes") })
        {
            var credit = CreditAppPageTests.Complete();
            (credit.billing_companyName, credit.marketing_optin) = (company, optIn);
            (await SubmitAsync(client, credit)).EnsureSuccessStatusCode();
        }
        server.Get<CreditAppStore>().Applications.Single(a => a.CompanyName == "Too Old").Created = DateTime.Today.AddDays(-3);
        var day = DateTime.Today.ToString("M/d/yyyy", System.Globalization.CultureInfo.InvariantCulture);
        var url = $"api/CreditApp/PromoOptInData?startDate={DateTime.Today.AddDays(-1):M/d/yyyy}&endDate={day}";

        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync(url)).StatusCode);
        var csv = await (await server.SignedInClientAsync(ServerFactory.Admin)).GetStringAsync(url);
        var rows = csv.Trim().Split("\r\n");
        Assert.Equal(2, rows.Length);
        Assert.Contains("Opted In,Ann Buyer,ann@acme.example", rows[1]);
    }

    [Fact]
    public async Task AdministratorOpensTheOptInDownloadFromTheManagePage()
    {
        await using var ctx = await TeltaZa.Tests.Client.ClientHarness.CreateAsync(ServerFactory.Admin);
        var page = ctx.RenderPage<TeltaZa.Client.Pages.Manage.Index>();
        page.Act(() => page.Find("button.btn-outline-primary").Click());
        var link = page.WaitForElement(".modal a[href*='PromoOptInData']", PageSteps.Wait);
        Assert.Contains("startDate=", link.GetAttribute("href"));
    }
}
