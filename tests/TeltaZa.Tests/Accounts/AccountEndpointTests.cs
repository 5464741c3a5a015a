using System.Net;
using System.Net.Http.Json;
using TeltaZa.Shared.Models.Account;
using TeltaZa.Tests.Server;

namespace TeltaZa.Tests.Accounts;

public class AccountEndpointTests
{
    [Fact]
    public async Task RepAccountsAndLogoAccountsAnswerEachCallerItsOwn()
    {
        using var server = new ServerFactory();
        var admin = await server.SignedInClientAsync(ServerFactory.Admin);
        var rep = await server.SignedInClientAsync(ServerFactory.SalesRep);
        var customer = await server.SignedInClientAsync(ServerFactory.Customer);

        var riley = new[] { ("Riley Rep", "0000900001") };
        async Task<(string, string)[]> Reps(HttpClient client, string url) =>
            (await client.GetFromJsonAsync<List<RepAccount>>(url))!.Select(r => (r.RepName, r.SAPAccountNumber)).ToArray();
        Assert.Equal(riley, await Reps(admin, "/apis/crm/RepAccount?id=&SiteID=ex_cus"));
        Assert.Equal(riley, await Reps(rep, "/apis/crm/RepAccount"));
        Assert.Equal(riley, await Reps(rep, "/apis/crm/RepAccount/1002"));
        Assert.Empty(await Reps(customer, "/apis/crm/RepAccount?id=1003&SiteID=ex_cus"));
        Assert.Empty(await Reps(customer, "/apis/crm/RepAccount/1002"));

        // The rep's access list holds two sold-tos and their ship-tos; only the sold-tos have logos.
        var logod = await rep.GetFromJsonAsync<List<SAPAccount>>("/apis/crm/AccountAccessLogod?id=0000900001");
        Assert.Equal(new[] { "0000100100", "0000200200" }, logod!.Select(a => a.SAPNumber));
        Assert.Empty((await customer.GetFromJsonAsync<List<SAPAccount>>("/apis/crm/AccountAccessLogod?id=0000900001"))!);
    }

    [Fact]
    public async Task CartValidationFlagsBlockedAndUnknownAccounts()
    {
        using var server = new ServerFactory();
        var admin = await server.SignedInClientAsync(ServerFactory.Admin);

        var result = await admin.GetFromJsonAsync<List<SAPCartValidation>>("/api/SAPAccount/CartValidation?SAPAccounts=0000100100,0000200201,0000012345");
        Assert.Equal(new[] { true, false, false }, result!.Select(v => v.HasCart));
        Assert.True(result[1].InGlobalBlockList && result[1].HasPricing);
        Assert.False(result[2].InSAPCustomerMaster || result[2].HasCustomerType);
    }

    [Fact]
    public async Task RepReachesOnlyCustomerLoginsOnItsAccountsAndCustomersAddNoSAPAccounts()
    {
        using var server = new ServerFactory();
        var rep = await server.SignedInClientAsync(ServerFactory.SalesRep);
        var customer = await server.SignedInClientAsync(ServerFactory.Customer);

        Assert.Equal(HttpStatusCode.OK, (await rep.GetAsync("/account/1003?UserPageType=SalesRepresentative")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await rep.GetAsync("/account/1001?UserPageType=SalesRepresentative")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await rep.PatchAsync("/account/1001/status?Disabled=true", JsonContent.Create(true))).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await customer.GetAsync("/account/search?Login=a&LoginState=All")).StatusCode);

        var own = (await customer.GetFromJsonAsync<AccountDetail>("/account/1003?UserPageType=Customer"))!;
        own.SAPAccounts.Add(new ExtranetSAPAccountNumber { SAPAccountNumber = "0000200200", OrderEntry = true });
        own.Disabled = true;
        Assert.True((await customer.PutAsJsonAsync("/account", own.ToUploadForm())).IsSuccessStatusCode);
        var saved = (await customer.GetFromJsonAsync<AccountDetail>("/account/1003?UserPageType=Customer"))!;
        Assert.Equal(new[] { "0000100100" }, saved.SAPAccounts.Select(a => a.SAPAccountNumber));
        Assert.False(saved.Disabled);
    }
}
