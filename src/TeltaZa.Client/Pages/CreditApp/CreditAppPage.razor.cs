/*
 * Code-behind for the Blazor page routed at /CreditApp, or at /CreditApp/{Action} where the second
 * segment fills a route parameter named Action, declaring the page's boolean state flags.
 */
#pragma warning disable IDE0130
using TeltaZa.Client.Code;
using TeltaZa.Shared;
using Blazored.FluentValidation;
using Blazored.LocalStorage;
using Blazored.Toast.Services;
using TeltaZa.Client.Shared.Services;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Http;
using Microsoft.FeatureManagement;
using Microsoft.JSInterop;
using System.Security.Claims;
using System.Web;

namespace TeltaZa.Client.Pages.CreditApp
{
    [Route("/CreditApp")]
    [Route("/CreditApp/{Action}")]
    public partial class CreditAppPage : FragmentNavigationBase, IDisposable
    {
        /// <summary>
        /// These flags start false, since C# default-initializes bool fields.
        /// </summary>
        private bool wait, loaded, additional_termsFlag, CBTC, AuthorizedInternetReseller;
        /// <summary>
        /// The explicit false matches the implicit default of the flags above.
        /// </summary>
        bool submitting = false;
    }
}
