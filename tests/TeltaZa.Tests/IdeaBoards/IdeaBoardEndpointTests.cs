using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using ApiServer.Store;
using TeltaZa.Shared.Models.General;
using TeltaZa.Shared.Models.IdeaBoard;
using TeltaZa.Shared.Models.Menus;
using TeltaZa.Shared.Models.Shared;
using TeltaZa.Tests.Server;

namespace TeltaZa.Tests.IdeaBoards;

public class IdeaBoardEndpointTests
{
    private static async Task<int> Create(HttpClient client, string title)
    {
        var response = await client.PostAsJsonAsync("/apis/ideaboard/board", new IdeaBoard { BoardTitle = title });
        return int.Parse(await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task BoardListIsPagedSearchedAndOwnOnly()
    {
        using var server = new ServerFactory();
        var customer = await server.SignedInClientAsync(ServerFactory.Customer);
        var jackets = await Create(customer, "Jackets");
        await Create(customer, "Polos");
        await Create(customer, "Tees");
        await customer.PostAsJsonAsync("/apis/ideaboard/items", new IdeaBoardItem { BoardId = jackets, Style = "MAJ30030", ColorCode = "BLK" });

        var response = await customer.GetAsync("/apis/ideaboard/boards/1003/false?PageNumber=2&PageSize=2&Sort=DescAsc");
        var page = JsonSerializer.Deserialize<PaginationInfo>(response.Headers.GetValues("x-pagination").Single())!;
        Assert.Equal((2, 2, 3, true, false), (page.CurrentPage, page.TotalPages, page.TotalCount, page.HasPrevious, page.HasNext));
        Assert.Equal(new[] { "Tees" }, (await response.Content.ReadFromJsonAsync<List<IdeaBoard>>())!.Select(b => b.BoardTitle));

        // The search finds a board by the name of a style on it.
        var found = await customer.GetFromJsonAsync<List<IdeaBoard>>("/apis/ideaboard/boards/1003/false?Search=storm");
        Assert.Equal(new[] { "Jackets" }, found!.Select(b => b.BoardTitle));
        Assert.Equal("MAJ30030_BLK", found![0].Images);

        var rep = await server.SignedInClientAsync(ServerFactory.SalesRep);
        Assert.Equal(HttpStatusCode.Forbidden, (await rep.GetAsync("/apis/ideaboard/boards/1003/false")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await rep.DeleteAsync($"/apis/ideaboard/boards/{jackets}")).StatusCode);
    }

    [Fact]
    public async Task SuggestedBoardsFollowTheirAudienceAndOnlyAdminsChangeThem()
    {
        using var server = new ServerFactory();
        var customer = await server.SignedInClientAsync(ServerFactory.Customer);
        var type = await customer.GetFromJsonAsync<ApiResponseResult<MenuUserType>>("/api/MenuUserType");
        Assert.Equal("Customer", type!.Result!.UserType);

        Assert.Single((await customer.GetFromJsonAsync<List<IdeaBoard>>("/apis/ideaboard/userSuggested?SalesOrg=0010&MenuUserType=Customer"))!);
        Assert.Empty((await customer.GetFromJsonAsync<List<IdeaBoard>>("/apis/ideaboard/userSuggested?SalesOrg=1010&MenuUserType=Customer"))!);
        Assert.Equal(HttpStatusCode.Forbidden, (await customer.GetAsync("/apis/ideaboard/suggested?SalesOrg=0010")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await customer.PutAsJsonAsync("/apis/ideaboard/ideaboard", new IdeaBoard { BoardId = 1, Archive = true })).StatusCode);

        var admin = await server.SignedInClientAsync(ServerFactory.Admin);
        Assert.True((await admin.PutAsJsonAsync("/apis/ideaboard/ideaboard", new IdeaBoard { BoardId = 1, BoardTitle = "Summer Polos" })).IsSuccessStatusCode);
        Assert.Equal("Summer Polos", (await admin.GetFromJsonAsync<List<IdeaBoard>>("/apis/ideaboard/suggested?SalesOrg=0010"))!.Single().BoardTitle);
    }

    [Fact]
    public async Task DeletingABoardTakesItsSharedCopies()
    {
        using var server = new ServerFactory();
        var customer = await server.SignedInClientAsync(ServerFactory.Customer);
        var id = await Create(customer, "Shared");
        var share = await customer.PutAsJsonAsync("/apis/ideaboard/shareBoard", new { boardId = id, fromName = "Casey", fromEmail = "c@x.test", toEmail = "a@x.test" });
        var copy = await share.Content.ReadFromJsonAsync<int>();
        Assert.Equal(HttpStatusCode.OK, (await customer.GetAsync($"/apis/ideaboard/board/{copy}")).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await customer.PutAsJsonAsync("/apis/ideaboard/shareBoard", new { boardId = id, fromName = "Casey", fromEmail = "", toEmail = "a@x.test" })).StatusCode);

        await customer.DeleteAsync($"/apis/ideaboard/boards/{id}");
        Assert.DoesNotContain(server.Get<IdeaBoardStore>().Boards, b => b.BoardId == id || b.BoardId == copy);
    }
}
