/*
 * Checks the frame that every page is rendered in. It covers the signed-out home page with its
 * scrolling containers, footer and sign-in link, and the signed-in customer's menu and account. It
 * also covers the admin layout, which renders its page for the administrator and sends anyone else
 * to the root.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using TeltaZa.Client.Pages;
using TeltaZa.Client.Pages.Manage.Shared;
using TeltaZa.Tests.Server;

namespace TeltaZa.Tests.Client;

public class FrameTests
{
    [Fact]
    public async Task SignedOutHomeShowsItsContainersTheFooterAndTheSignInLink()
    {
        await using var ctx = await ClientHarness.CreateAsync();
        var page = ctx.RenderPage<Home>();

        page.Until(() => Assert.NotEmpty(page.FindAll(".heroScroll-element")));
        Assert.Equal(3, page.FindAll(".heroScroll-element").Count);
        Assert.Equal(6, page.FindAll(".filmScroll-element").Count);
        page.Until(() => Assert.Contains("About Us", page.Find(".footerlinks").TextContent));
        Assert.Contains("Become a Reseller", page.Find(".footerlinks").TextContent);
        Assert.DoesNotContain("Idea Boards", page.Find(".footerlinks").TextContent);
        // The sign-in link carries the current path as returnUrl, so the root comes back
        // URL-encoded as %2F.
        Assert.Equal("bff/login?returnUrl=%2F", page.Find("header a[href^='bff/login']").GetAttribute("href"));
        Assert.Equal(new[] { "Products", "Become a Reseller" }, page.FindAll(".site-menu > li > a").Select(a => a.TextContent));
    }

    [Fact]
    public async Task SignedInCustomerSeesItsOwnMenuAndAccount()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Customer);
        var page = ctx.RenderPage<Home>();

        page.Until(() => Assert.Contains("Northwind Screen Works", page.Find(".customer-account").TextContent));
        // The menu loads after the account.
        page.Until(() => Assert.Equal(new[] { "Products", "My Account" }, page.FindAll(".site-menu > li > a").Select(a => a.TextContent)));
        Assert.Contains(page.FindAll(".site-menu a.dropdown-item"), a => a.GetAttribute("href") == "/IdeaBoards");
        Assert.Contains("Casey Customer", page.Find(".user-name").TextContent);
        Assert.NotNull(page.Find("a[href='/bff/logout']"));
    }

    [Theory]
    [InlineData(ServerFactory.Customer, false)]
    [InlineData(ServerFactory.Admin, true)]
    public async Task AdminLayoutAdmitsOnlyTheAdministrator(string login, bool admitted)
    {
        await using var ctx = await ClientHarness.CreateAsync(login);
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        // Starting at /manage lets a redirect to the root show up as a change of URI.
        navigation.NavigateTo("/manage");
        var page = ctx.RenderPage<AdminPage>();

        // The two outcomes need different waits: the admitted case waits for the page's own
        // element, and the refused case waits for the redirect. The count check then confirms that
        // the page body did not render for the customer.
        if (admitted)
            page.WaitForElement("#admin-body", PageSteps.Wait);
        else
            page.Until(() => Assert.Equal("http://localhost/", navigation.Uri));
        Assert.Equal(admitted, page.FindAll("#admin-body").Count == 1);
    }

    /// <summary>
    /// A bare page under AdminLayout, so that only the layout decides what shows; its one element
    /// marks that the page was let through.
    /// </summary>
    [Layout(typeof(AdminLayout))]
    private class AdminPage : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddMarkupContent(0, "<p id=\"admin-body\">manage</p>");
    }
}
