using Blazored.LocalStorage;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using TeltaZa.Client.Auth;
using TeltaZa.Client.Code;
using TeltaZa.Client.Models.PageState;
using TeltaZa.Shared.Models.Admin;
using TeltaZa.Shared.Models.Home;
using TeltaZa.Shared.Models.Credit;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Authorization;
using TeltaZa.Client.Shared.Modals.Auth;
using Microsoft.JSInterop;
using TeltaZa.Client.Shared.Modals;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http.Json;

namespace TeltaZa.Client.Pages.CreditApp
{
    public partial class CreditAppPage : FragmentNavigationBase
    {
    }
}
