/*
 * Turns the item's material logo data into the logo lines this component shows, once on
 * initialization. It then marks the component as loaded and re-renders.
 */
using System.Net.Http.Json;
using Blazored.Modal;
using Blazored.Modal.Services;
using TeltaZa.Shared.Models.Cart;
using Microsoft.AspNetCore.Components;

namespace TeltaZa.Client.Pages.MyItems
{
    public partial class LogoDetailComponent
    {
        private List<LineLogo> Logos = new();
        [CascadingParameter] public BlazoredModalInstance blazoredModal { get; set; } = default!;
        
        [Parameter, EditorRequired] 
        public TeltaZa.Shared.Models.MyItems.MyItem item { get; set; } 
        [CascadingParameter]
        public IModalService Modal { get; set; }
        [Inject]
        private HttpClient httpClient { get; set; }
        private bool loaded;

        protected override async Task OnInitializedAsync()
        {
            
            // A null MaterialLogo or one with no logos gives an empty list. Otherwise each logo
            // becomes a LineLogo that shares the item's material number, with Placement in
            // LogoField1 and ColorUp in LogoField2.
            Logos = (item.MaterialLogo?.Logos.Count ?? 0) == 0
                ? new List<LineLogo>()
                : item.MaterialLogo.Logos.Select(x => new LineLogo
                {
                    MaterialColor = item.MaterialLogo.MaterialNum,
                    LogoMaterial = x.LogoMaterial,
                    LogoField1 = x.Placement,
                    LogoField2 = x.ColorUp
                }).ToList();

            loaded = true;
            StateHasChanged();
        }

        /// <summary>
        /// The code is upper-cased before the lookup, so "abc" and "ABC" find the same entry. A
        /// null code throws on ToUpper.
        /// </summary>
        private string GetLogoPlacement(string logoField1)
        {
            return TeltaZa.Shared.Extensions.LogoPlacements[logoField1.ToUpper()];
        }
    }
}
