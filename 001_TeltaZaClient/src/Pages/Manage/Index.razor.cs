using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using Blazored.LocalStorage;
using System;
using Microsoft.JSInterop;
using TeltaZa.Client.Code;
using TeltaZa.Shared.Models.General;
using System.Net.Http.Json;
using TeltaZa.Client.Models;



namespace TeltaZa.Client.Pages.Manage;

[Route("/manage")]
[Layout(typeof(Shared.AdminLayout))]
public partial class Index
{

    [Inject]
    private AuthenticationStateProvider authState { get; set; }

    [Inject]
    private HttpClient httpClient { get; set; }


    /// <summary>
    /// Nothing is loaded here. The claims list comes from the AuthorizeView context in the markup.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {


    }

}
