// Stand-in backend, the client's frame: the signed-in user's customer accounts, the user's menu,
// content pages and node lists (filtered for the caller by Audience), and an SAP account's site.
using ApiServer.Store;
using TeltaZa.Shared.Models.Account;
using TeltaZa.Shared.Models.DynamicPage;
using TeltaZa.Shared.Models.General;

namespace ApiServer.Endpoints;

public static class FrameEndpoints
{
    public static void AddServices(IServiceCollection services) => services.AddSingleton(_ => FrameStore.Load());

    public static void Map(WebApplication app)
    {
        app.MapGet("/account/CustomerAccounts", (HttpContext context) =>
            context.CurrentUser() is { } user ? Results.Ok(user.CustomerAccounts) : Results.Unauthorized());

        app.MapGet("/api/Menu/User", (HttpContext context, CoreStore core, FrameStore frame) =>
            Results.Ok(CallerAudience(context, core).Filter(frame.Menus)));

        app.MapGet("/api/pages/content", (string path, HttpContext context, CoreStore core, FrameStore frame) =>
        {
            var page = frame.FindPage(path);
            if (page is null)
                return Results.NotFound(new ApiResponseResult<List<PageItemContainer>> { Message = $"No page at '{path}'." });
            var containers = frame.Containers.Where(c => page.ContainerList.Contains(c.Id));
            return Results.Ok(new ApiResponseResult<List<PageItemContainer>> { Success = true, Result = CallerAudience(context, core).Filter(containers) });
        });

        app.MapGet("/api/pages/PageNodes/{list}", (string list, bool? isAdmin, HttpContext context, CoreStore core, FrameStore frame) =>
        {
            var nodeList = frame.FindNodeList(list);
            if (nodeList is null)
                return Results.NotFound(new ApiResponseResult<List<NodeList>> { Message = $"No node list '{list}'." });
            // The page editor's preview shows an administrator every node.
            var nodes = isAdmin == true && context.CurrentUser()?.Role == TeltaZa.Shared.Authorization.RoleType.Admin
                ? nodeList.ChildNodes.OrderBy(n => n.DisplayOrder).ToList()
                : CallerAudience(context, core).Filter(nodeList.ChildNodes);
            return Results.Ok(new ApiResponseResult<List<NodeList>> { Success = true, Result = nodes });
        });

        app.MapGet("/api/SAPAccount/{sapNumber}/SiteInfo", (string sapNumber, CoreStore core) =>
        {
            var soldTo = core.SAPAccounts.FirstOrDefault(a => a.SAPNumber == sapNumber)?.BaseAccount;
            var account = core.Logins.SelectMany(l => l.CustomerAccounts).FirstOrDefault(a => a.SAPCustomerNumber == soldTo);
            return account is null
                ? Results.NotFound(new ApiResponseResult<SiteInfo> { Message = $"Unknown SAP account {sapNumber}." })
                : Results.Ok(new ApiResponseResult<SiteInfo> { Success = true, Result = new SiteInfo { SiteId = account.SiteId } });
        });
    }

    /// <summary>
    /// The caller's audience: the account values the client sends (its current customer
    /// account; a signed-in user's must be one of their own, else their first), the menu user
    /// type of the caller's role, and whether they are signed in.
    /// </summary>
    private static Audience CallerAudience(HttpContext context, CoreStore core)
    {
        var query = context.Request.Query;
        var user = context.CurrentUser();
        var asked = new CustomerAccount
        {
            SalesOrg = query["SalesOrg"].FirstOrDefault() ?? "0010",
            CustomerGroup = int.TryParse(query["CustomerGroup"], out var group) ? group : 20,
            CustomerType = int.TryParse(query["CustomerType"], out var type) ? type : 172,
        };
        var account = user is null
            ? new CustomerAccount()
            : user.CustomerAccounts.FirstOrDefault(a => a.SalesOrg == asked.SalesOrg && a.CustomerGroup == asked.CustomerGroup && a.CustomerType == asked.CustomerType)
              ?? user.CustomerAccounts.FirstOrDefault() ?? new CustomerAccount();
        return new Audience(account.SalesOrg, account.CustomerGroup, account.CustomerType, core.AudienceTypeOf(user?.Role), user is not null);
    }
}
