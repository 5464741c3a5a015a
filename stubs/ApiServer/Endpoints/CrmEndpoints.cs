// Stand-in backend, CRM: the sales-rep accounts (a rep login's name and its SAP number) and the SAP
// accounts on a rep's access list that have logos on file. Callers: the logo drop, the cart, My
// Items and the rep tools.
using ApiServer.Store;
using TeltaZa.Shared.Models.Account;

namespace ApiServer.Endpoints;

public static class CrmEndpoints
{
    public static void Map(WebApplication app)
    {
        // /apis/crm/RepAccount/{id} and /apis/crm/RepAccount?id=…&SiteID=…: the rep accounts of the
        // login with that account id; with no id, every rep for staff, else the caller's own.
        app.MapGet("/apis/crm/RepAccount/{id}", (string id, HttpContext context, CoreStore core) => RepAccounts(context, core, id));
        app.MapGet("/apis/crm/RepAccount", (string? id, HttpContext context, CoreStore core) => RepAccounts(context, core, id));

        // The id is a rep's SAP number (RepAccount.SAPAccountNumber).
        app.MapGet("/apis/crm/AccountAccessLogod", (string? id, HttpContext context, CoreStore core, LogoStore logos) =>
        {
            var caller = context.CurrentUser();
            if (caller is null) return Results.Unauthorized();
            if (!AccountEndpoints.IsStaff(caller) && caller.RepSAPNumber != id) return Results.Ok(new List<SAPAccount>());
            return Results.Ok(core.SAPAccounts.Where(a => !string.IsNullOrEmpty(id) && a.AccessListKey == id && logos.ForAccount(a.SAPNumber).Any()).ToList());
        });
    }

    private static IResult RepAccounts(HttpContext context, CoreStore core, string? id)
    {
        var caller = context.CurrentUser();
        if (caller is null) return Results.Unauthorized();
        var logins = string.IsNullOrEmpty(id)
            ? core.Logins.Where(l => AccountEndpoints.IsStaff(caller) || l.AccountID == caller.AccountID)
            : core.Logins.Where(l => l.AccountID.ToString() == id && (AccountEndpoints.IsStaff(caller) || l.AccountID == caller.AccountID));
        return Results.Ok(logins.Where(l => !string.IsNullOrEmpty(l.RepSAPNumber))
            .Select(l => new RepAccount { RepName = l.Name, SAPAccountNumber = l.RepSAPNumber }).ToList());
    }
}
