/*
 * Holds the menu admin page's tab strip as an in-memory list of five tabs. Selecting a tab marks
 * it and clears the flag on every other tab, so one tab is shown as selected at a time.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using TeltaZa.Client.Pages.Manage.Shared.Menu;
using TeltaZa.Shared.Models;
using TeltaZa.Shared.Models.General;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;
using System.Net.Http.Json;

namespace TeltaZa.Client.Pages.Manage;


[Route("/manage/menueditor")]
[Layout(typeof(Shared.AdminLayout))]
public partial class MenuEditor
{
    private TeltaZa.Client.Models.TabItem selectedTab;

    private List<TeltaZa.Client.Models.TabItem> TabItems = new List<TeltaZa.Client.Models.TabItem>()
    {
        new TeltaZa.Client.Models.TabItem(){ Name = "Menus", isSelected = true},
        new TeltaZa.Client.Models.TabItem(){ Name = "Customer Types"},
        new TeltaZa.Client.Models.TabItem(){ Name = "Customer Groups"},
        new TeltaZa.Client.Models.TabItem(){ Name = "Sales Organizations"},
        new TeltaZa.Client.Models.TabItem(){ Name = "Menu User Type"},
    };


    protected override async Task OnInitializedAsync()
    {
        // The page starts on "Menus", which is also the only tab created with isSelected set, so
        // the field and the flags agree.
        selectedTab = TabItems.FirstOrDefault(x => x.Name == "Menus");
    }

    private async Task SelectTab(TeltaZa.Client.Models.TabItem item)
    {
        // Clicking the tab that is already selected changes nothing and skips the re-render.
        if (item.isSelected) return;

        item.isSelected = !item.isSelected;
        selectedTab = item;

        foreach (var tab in TabItems)
        {
            // Tabs are matched by Name, so the five names must stay distinct for only one tab to
            // remain selected.
            if (tab.Name != selectedTab.Name)
            {
                tab.isSelected = false;
            }
        }


        StateHasChanged();
    }
}
