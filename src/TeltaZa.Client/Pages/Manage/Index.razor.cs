/*
 * Serves as the admin landing page, and its only action opens the marketing opt-in download modal
 * through the cascaded modal service. Initialisation does no work.
 */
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
using Blazored.Modal.Services;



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
    /// The modal service comes from an ancestor's cascading value. Without it, Modal is null and
    /// ShowOptInDownload throws a NullReferenceException.
    /// </summary>
    [CascadingParameter]
    public IModalService Modal { get; set; }

    /// <summary>Opens the credit applications' opt-in download (two dates, then the file).</summary>
    private void ShowOptInDownload() => Modal.Show<CreditApp.OptInDetailsDownloadComponent>("Marketing opt-in download");


    protected override async Task OnInitializedAsync()
    {


    }

}
