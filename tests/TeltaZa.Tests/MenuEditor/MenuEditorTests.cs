/*
 * Drives the menu editor page as the admin and checks the effects in three places: the rendered
 * tree, FrameStore or CoreStore on the server, and the menu that /api/Menu/User returns to a
 * signed-in customer client. OpenNodeMenu opens a node's context menu and clicks one of its items
 * by text. CustomerMenu flattens the customer's menus into titles, one child level deep. The tests
 * add a child with an audience and cascade it, delete after a confirm, cancel an edit, save
 * despite an oversized logo, and validate the sales-org form.
 */
using System.Net;
using System.Net.Http.Json;
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using TeltaZa.Client.Pages.Manage;
using TeltaZa.Shared.Models.Menus;
using TeltaZa.Tests.Client;
using TeltaZa.Tests.Server;

namespace TeltaZa.Tests.MenuEditor;

// One class: the menu editor's context menu is found by a process-wide id.
public class MenuEditorTests
{
    private static async Task<List<string>> CustomerMenu(HttpClient customer)
    {
        var menus = await customer.GetFromJsonAsync<List<MenuNode>>("/api/Menu/User");
        // Prepend puts each top node before its own children, so the titles come out as [parent,
        // child…, parent, child…]. Grandchildren are not included.
        return menus!.SelectMany(m => m.ChildNodes.Prepend(m)).Select(m => m.NodeTitle).ToList();
    }

    private static void OpenNodeMenu(IRenderedComponent<Blazored.Modal.CascadingBlazoredModal> page, string title, string item)
    {
        // A render as the server answers may close the menu again, so the whole gesture is retried.
        page.Act(() =>
        {
            // The contextmenu event goes to the title's parent element, the node row, rather than
            // to the title span.
            page.FindAll(".menu-node-title").First(s => s.TextContent == title).ParentElement!.ContextMenu();
            page.FindAll(".dropdown-item").First(b => b.TextContent == item).Click();
        });
    }

    [Fact]
    public async Task ChildAddedForAdminsReachesTheCustomerOnceItsParentsAudienceIsCascaded()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Admin);
        var customer = await ctx.Server.SignedInClientAsync(ServerFactory.Customer);
        // The customer is refused the admin menu endpoint, so only /api/Menu/User shows what it
        // can see.
        Assert.Equal(HttpStatusCode.Forbidden, (await customer.GetAsync("/api/Menu")).StatusCode);
        var page = ctx.RenderPage<TeltaZa.Client.Pages.Manage.MenuEditor>();

        page.Act(() => page.FindAll("li.menu-node").First(li => li.TextContent.StartsWith("My Account")).QuerySelector("i")!.Click());
        OpenNodeMenu(page, "My Account", "Add Child Node");
        // The fourth permissions box fills its four options asynchronously. Choosing before then
        // would find no option to select.
        page.Until(() => Assert.Equal(4, page.FindAll(".permissions-box")[3].QuerySelectorAll("option").Length));
        page.Act(() => page.Find(".modal form input.form-control").Change("Invoices"));
        // Option "4" is the child's only audience. The customer's menu, checked below, does not
        // include it yet.
        page.Act(() => page.FindAll(".permissions-box select")[3].Change(new[] { "4" }));
        page.Act(() => page.Find(".modal form").Submit());
        page.Until(() => Assert.Contains(page.FindAll(".menu-node-title"), s => s.TextContent == "Invoices"));
        Assert.DoesNotContain("Invoices", await CustomerMenu(customer));

        OpenNodeMenu(page, "My Account", "Edit Node");
        // Saving the parent's edit dialog with btn-info cascades its audience to the children.
        page.Act(() => page.Find("button.btn-info").Click());
        var child = ctx.Server.Get<ApiServer.Store.FrameStore>().Menus.Single(m => m.MenuNodeID == 3).ChildNodes.Single(c => c.NodeTitle == "Invoices");
        // After the cascade, the child carries user types 2, 3 and 4, and the customer's menu now
        // lists it.
        page.Until(() => Assert.Equal(new[] { 2, 3, 4 }, child.MenuUserTypes));
        Assert.Contains("Invoices", await CustomerMenu(customer));
    }

    [Fact]
    public async Task DeletingANodeAfterConfirmingDropsItFromTheTree()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Admin);
        // The confirm stub answers true, so the delete goes ahead instead of stopping at the
        // prompt.
        ctx.JSInterop.Setup<bool>("confirm", _ => true).SetResult(true);
        var page = ctx.RenderPage<TeltaZa.Client.Pages.Manage.MenuEditor>();

        OpenNodeMenu(page, "Rep Tools", "Delete Node");

        // Rep Tools disappears from the titles in place, and the remaining top nodes keep their
        // order.
        page.Until(() => Assert.Equal(new[] { "Products", "Become a Reseller", "My Account", "Manage" },
            page.FindAll(".menu-node-title").Select(s => s.TextContent)));
        Assert.DoesNotContain(ctx.Server.Get<ApiServer.Store.FrameStore>().Menus, m => m.NodeTitle == "Rep Tools");
    }

    [Fact]
    public async Task ATitleChangedInTheEditDialogAndCancelledIsNotShownInTheTree()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Admin);
        var page = ctx.RenderPage<TeltaZa.Client.Pages.Manage.MenuEditor>();

        OpenNodeMenu(page, "Rep Tools", "Edit Node");
        page.Act(() => page.Find(".modal form input.form-control").Change("Sales Tools"));
        page.Act(() => page.Find(".modal button.btn-outline-secondary").Click());

        // The dialog must be closed first, so the tree read next is the one rendered after the
        // cancel.
        page.Until(() => Assert.Empty(page.FindAll(".modal")));
        page.Until(() => Assert.Equal(new[] { "Products", "Become a Reseller", "My Account", "Rep Tools", "Manage" },
            page.FindAll(".menu-node-title").Select(s => s.TextContent)));
    }

    [Fact]
    public async Task ALogoPickedOverTheSizeLimitIsIgnoredAndTheNodeIsStillSaved()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Admin);
        // An exception an async void handler throws reaches the renderer's synchronization context only.
        var unhandled = new List<string>();
        // Collects the message of every exception raised on the renderer's synchronization
        // context, so an error from the upload handler becomes visible to the test.
        ctx.Renderer.UnhandledSynchronizationException += (_, e) => unhandled.Add(((Exception)e.ExceptionObject).Message);
        var page = ctx.RenderPage<TeltaZa.Client.Pages.Manage.MenuEditor>();

        OpenNodeMenu(page, "Rep Tools", "Edit Node");
        // 512001 bytes is over the size limit, so the logo is dropped while the rest of the form
        // still saves.
        page.Act(() => page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[512001], "big.png", contentType: "image/png")));
        page.Act(() => page.Find(".modal form input.form-control").Change("Sales Tools"));
        page.Act(() => page.Find(".modal form").Submit());

        page.Until(() => Assert.Contains(page.FindAll(".menu-node-title"), s => s.TextContent == "Sales Tools"));
        var node = ctx.Server.Get<ApiServer.Store.FrameStore>().Menus.Single(m => m.NodeTitle == "Sales Tools");
        // The rejected logo leaves LogoUrl empty. The empty collection below shows the rejection
        // threw nothing unhandled.
        Assert.True(string.IsNullOrEmpty(node.LogoUrl));
        Assert.Empty(unhandled);
    }

    [Fact]
    public async Task SalesOrgFormRefusesAnEmptyCodeAndSavesAComplete()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Admin);
        var page = ctx.RenderPage<TeltaZa.Client.Pages.Manage.MenuEditor>();
        // The sales-org form lives on its own tab, which lists the two seeded orgs.
        page.Act(() => page.FindAll("button.nav-link").First(b => b.TextContent == "Sales Organizations").Click());
        page.Until(() => Assert.Equal(2, page.FindAll("tbody tr").Count));

        page.Act(() => page.Find("input[placeholder='Description']").Change("Mexico"));
        page.Act(() => page.Find("form").Submit());
        page.Until(() => Assert.Contains("Please enter a sales org code.", page.Markup));
        // The refused form must not add an org on the server.
        Assert.Equal(2, ctx.Server.Get<ApiServer.Store.CoreStore>().SalesOrgs.Count);

        page.Act(() => page.Find("input[placeholder='Sales Org Number']").Change("2010"));
        page.Act(() => page.Find("form").Submit());
        page.Until(() => Assert.Equal(3, page.FindAll("tbody tr").Count));
        Assert.Contains(page.FindAll("tbody td"), td => td.TextContent == "2010");
    }
}
