/*
 * Renders one order line as two table rows. The first is a summary row with style number, totals,
 * delivery date, status, plant, a carrier tracking link and an expand button. The second is a
 * details row that stays hidden until that button flips Item.IsVisible. On initialization
 * GetItemDetails fills the item's image strings and builds Item.LogosWithImages through calls to
 * the logo endpoints, then forces a re-render. The private loading and failure flags are the state
 * shared between that loader and BuildRenderTree. Clicking the image opens a preview modal, and
 * the reorder button packs the item's logos into parameters for an add-to-cart modal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Text.Json;
using Blazored.Modal;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.WebUtilities;

using TeltaZa.Client.Code;
using TeltaZa.Client.Models;
using TeltaZa.Client.Shared;
using TeltaZa.Client.Shared.Cart;
using TeltaZa.Shared;
using TeltaZa.Shared.Models.Cart;
using TeltaZa.Shared.Models.Logos;
using TeltaZa.Shared.Models.Reports;
using Convert = System.Convert;
using TeltaZa.Client.Shared.Search;

namespace TeltaZa.Client.Pages.MyItems.OrderDetails {
    /// <summary>
    /// The render tree is built by hand, and every frame uses a literal sequence number so Blazor's
    /// diffing can match frames between renders.
    /// </summary>
    public class OrderItem : ComponentBase {
        /// <summary>
        /// Supplied by an enclosing cascading value; both the image preview and the reorder action
        /// show their dialogs through it.
        /// </summary>
        [CascadingParameter] public Blazored.Modal.Services.IModalService Modal { get; set; }
        /// <summary>
        /// This component writes back into the object it is given: image strings, LogosWithImages,
        /// IsVisible, and, on reorder, fields of each entry in Logos.
        /// </summary>
        [EditorRequired, Parameter] public OrderTrackingItem Item { get; set; }
        [EditorRequired, Parameter] public string OrderNumber { get; set; }

        [Inject]
        private AppState appState { get; set; }
        [Inject]
        private HttpClient httpClient { get; set; }

        /// <summary>
        /// Set before GetItemDetails first awaits and cleared in its finally block; while true, the
        /// details row shows a spinner in place of the logo table.
        /// </summary>
        private bool itemLogosAreLoading { get; set; } = false;
        /// <summary>
        /// Set only when the outer try in GetItemDetails catches, for example a failure while
        /// fetching the composed images; a failure on a single logo is recorded on that logo's
        /// entry instead.
        /// </summary>
        private bool itemLogosLoadFailed { get; set; } = false;
        /// <summary>
        /// Drives both the disabled attribute and the inline spinner of the reorder button.
        /// </summary>
        private bool reorderItemLoading { get; set; } = false;

        /// <summary>
        /// Emits tr elements directly, so it is meant to sit inside a table body. Inside loops the
        /// same sequence number repeats on every iteration, which the builder allows. A null Item
        /// renders nothing at all.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            if (Item == null) {
                return;
            }

            builder.OpenElement(0, "tr");

            builder.OpenElement(1, "td");
            builder.AddAttribute(2, "class", "details");
            builder.AddContent(3, Item.GetStyleNumber());
            builder.CloseElement();

            builder.OpenElement(4, "td");
            builder.AddAttribute(5, "class", "details");
            builder.AddContent(6, Item.OrderTotal);
            builder.CloseElement();

            builder.OpenElement(7, "td");
            builder.AddAttribute(8, "class", "details");
            builder.AddContent(9, Item.ScheduleLineDelvDate);
            builder.CloseElement();

            builder.OpenElement(10, "td");
            builder.AddAttribute(11, "class", "details");
            builder.AddContent(12, Extensions.ToTrackerStatus(Item.TrackerStatus));
            builder.CloseElement();

            builder.OpenElement(13, "td");
            builder.AddAttribute(14, "class", "details");
            builder.AddContent(15, Extensions.ToPlantName(Item.Plant));
            builder.CloseElement();

            builder.OpenElement(16, "td");
            builder.AddAttribute(17, "class", "details");
            // The link needs both a tracking number and a carrier code; GetShippingUrl can still
            // return an empty string for a carrier it does not know, which leaves the href empty.
            if (!string.IsNullOrEmpty(Item.Tracking) && !string.IsNullOrEmpty(Item.Tracker)) {
                builder.OpenElement(18, "a");
                builder.AddAttribute(19, "target", "_blank");
                builder.AddAttribute(20, "href", GetShippingUrl(Item));
                builder.AddContent(21, Item.Tracking);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(22, "td");
            builder.AddAttribute(23, "class", "details");
            builder.OpenElement(24, "button");
            builder.AddAttribute(25, "class", "btn-cb-primary btn-show-row button-Item-detail");
            // The button glyph comes from PlusOrMinus, so it reads "+" while the details row is
            // hidden and "-" while it is shown.
            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleItemDetails));
            builder.AddContent(27, PlusOrMinus());
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(28, "tr");
            // The details row is always rendered; only its class changes, so toggling does not
            // rebuild the logo table or refetch anything.
            builder.AddAttribute(29, "class", ShownOrHidden());
            builder.OpenElement(30, "td");
            // Seven columns match the seven cells of the summary row above: style, total, date,
            // status, plant, tracking and the toggle button.
            builder.AddAttribute(31, "colspan", "7");
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "row");

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "col-2");
            builder.AddAttribute(36, "style", "cursor:pointer;");
            builder.OpenElement(37, "a");
            // The lambda reads Item.EncodedFullSizedImage when clicked, not when rendered, so it
            // picks up the image that GetItemDetails loaded later.
            builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenPreview(Item.EncodedFullSizedImage, Item.GetStyleNumber())));
            builder.AddAttribute(39, "class", "button cb-primary cb-link text-decoration-none");
            builder.OpenElement(40, "img");
            builder.AddAttribute(41, "style", "max-width: 150px");
            // Until GetItemDetails finishes, the src is whatever the item already held.
            builder.AddAttribute(42, "src", Item.EncodedThumbnailImage);
            builder.CloseElement();
            builder.AddMarkupContent(43, "<p class=\"text-center\">Click Image to Preview</p>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "col-2 details text-center");
            builder.OpenElement(46, "div");
            builder.AddContent(47, Item.GetStyleNumber());
            builder.CloseElement();
            builder.OpenElement(48, "div");
            builder.AddContent(49, Item.MaterialDescription);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "col-8 d-flex flex-column");

            builder.OpenElement(52, "table");
            builder.AddAttribute(53, "class", "table table-sm table-borderless");
            builder.OpenElement(54, "thead");
            builder.AddAttribute(55, "class", "condensed-table-header");
            builder.OpenElement(56, "tr");
            // Header and body loops walk QtyTable in the same order, so each size lines up over
            // its quantity; e.g. {S:2, M:3} yields headers S, M, Total over cells 2, 3 and
            // OrderTotal.
            foreach (KeyValuePair<string, int> size in Item.QtyTable) {
                builder.OpenElement(57, "th");
                builder.AddAttribute(58, "width", "38");
                builder.AddContent(59, size.Key);
                builder.CloseElement();
            }
            builder.AddMarkupContent(60, "<th class=\"text-center\">Total</th>");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(61, "tbody");
            builder.OpenElement(62, "tr");
            foreach (KeyValuePair<string, int> quantity in Item.QtyTable) {
                builder.OpenElement(63, "td");
                builder.AddContent(64, quantity.Value);
                builder.CloseElement();
            }
            builder.OpenElement(65, "td");
            builder.AddAttribute(66, "class", "text-center");
            // The total cell shows Item.OrderTotal as given rather than summing the quantities in
            // the row.
            builder.AddContent(67, Item.OrderTotal);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Precedence is spinner, then error text, then the logo table; an item with no logos
            // gets none of the three.
            if (itemLogosAreLoading) {
                builder.OpenElement(68, "div");
                builder.AddAttribute(69, "class", "d-flex justify-content-center");
                builder.OpenComponent<LoadingSpinner>(70);
                builder.AddAttribute(71, "Text", "Loading Item Logos");
                builder.CloseComponent();
                builder.CloseElement();
            }
            else if (itemLogosLoadFailed) {
                builder.AddMarkupContent(72, "<p class=\"text-danger\">An error occured while loading item logo information. Please refresh the page and visit Customer Support if the problem persists.</p>");
            }
            else if (Item.Logos.Count > 0) {
                builder.OpenElement(73, "table");
                builder.AddAttribute(74, "class", "table table-bordered table-condensed");
                builder.AddMarkupContent(75, "<thead><tr><th>Decoration</th><th>Decoration Description</th><th>Location</th></tr></thead>");
                builder.OpenElement(76, "tbody");
                foreach (OrderDetailLogo logo in Item.LogosWithImages) {
                    builder.OpenElement(77, "tr");

                    builder.OpenElement(78, "td");
                    builder.AddAttribute(79, "class", "details");
                    // Placeholder entries are built with an empty path, so text stands in for the
                    // image.
                    if (logo.IsInDevelopment) {
                        builder.AddMarkupContent(80, "<p class=\"my-3\">Image Not Ready Yet</p>");
                    }
                    else {
                        builder.OpenElement(81, "img");
                        builder.AddAttribute(82, "class", "img-thumbnail");
                        builder.AddAttribute(83, "alt", "Image for Logo");
                        builder.AddAttribute(84, "src", logo.LogoPath);
                        builder.CloseElement();
                    }
                    builder.CloseElement();

                    builder.OpenElement(85, "td");
                    builder.AddAttribute(86, "class", "details");
                    if (logo.IsInDevelopment) {
                        builder.AddMarkupContent(87, "<p class=\"my-3\">New Decoration in Development</p>");
                    }
                    else if (logo.LoadHasError) {
                        builder.OpenElement(88, "p");
                        builder.AddAttribute(89, "class", "my-3 text-danger");
                        builder.AddContent(90, "Failed to load ");
                        builder.AddContent(91, logo.LogoMaterial);
                        builder.CloseElement();
                    }
                    else {
                        builder.OpenElement(92, "p");
                        builder.AddAttribute(93, "class", "my-3");
                        builder.AddContent(94, logo.LogoDescription);
                        builder.CloseElement();
                    }
                    builder.CloseElement();

                    builder.OpenElement(95, "td");
                    builder.AddAttribute(96, "class", "details");
                    builder.OpenElement(97, "p");
                    builder.AddAttribute(98, "class", "my-3");
                    // Looks up a placement label for the logo's field; see GetLogoPlacement.
                    builder.AddContent(99, GetLogoPlacement(logo.LogoField));
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(100, "button");
            builder.AddAttribute(101, "class", "btn btn-sm btn-primary w-auto align-self-end");
            builder.AddAttribute(102, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnReorderClick));
            // A false value makes Blazor omit the disabled attribute, so the button is clickable
            // unless a reorder is in progress.
            builder.AddAttribute(103, "disabled", reorderItemLoading);
            builder.AddMarkupContent(104, "Reorder Item");
            if (reorderItemLoading) {
                builder.AddMarkupContent(105, "<div class=\"spinner-border\" style=\"width: 1rem; height: 1rem; margin-left: 0.5rem\" role=\"status\"></div>");
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Two paths: with logos it asks the logo service for composed images and resolves each
        /// logo; without logos it builds plain image addresses from Item.Image. An empty Item.Image
        /// gives the local coming-soon images on both paths. It ends with StateHasChanged because
        /// OnInitializedAsync starts it without awaiting, so the render after initialization does
        /// not wait for this work.
        /// </summary>
        private async Task GetItemDetails() {
            if (Item.Logos.Count > 0) {
                try {
                    // Set before any await, so the spinner already shows on the first render.
                    itemLogosAreLoading = true;

                    if (string.IsNullOrEmpty(Item.Image)) {
                        Item.EncodedThumbnailImage = "/images/coming_soon_thumbnail.png";
                        Item.EncodedFullSizedImage = "/images/coming_soon.png";
                    } else {
                        // Awaited one after the other; an exception from either skips the whole
                        // logo loop and sets itemLogosLoadFailed.
                        Item.EncodedThumbnailImage = await GetThumbnailImage(Item);
                        Item.EncodedFullSizedImage = await GetFullSizeImage(Item);
                    }

                    // Each logo yields exactly one entry, in the same order: a placeholder, a
                    // resolved logo or a failed one. The three kinds differ only in the two
                    // trailing flags: (true,false), (false,false) and (false,true).
                    foreach (LineLogo logo in Item.Logos) {
                        OrderDetailLogo newOrderDetailLogo = null;
                        try {
                            // The match is a case-sensitive search anywhere in the material
                            // string.
                            if (logo.LogoMaterial.Contains("LG")) //For embroidery logos, don't try to get logo information and just make a placeholder "embroidery" logo object
                            {
                                newOrderDetailLogo = new OrderDetailLogo(logo.LogoMaterial, "", "", logo.LogoField1, true, false);
                            }
                            else {
                                // A bad status from either call does not throw: the description
                                // becomes error text and the path an empty string. So the catch
                                // below runs only for exceptions such as network errors or
                                // malformed JSON.
                                string logoDescription = await GetLogoDescription(logo.LogoMaterial);
                                string logoPath = await GetLogoPath(Item, logo);
                                newOrderDetailLogo = new OrderDetailLogo(logo.LogoMaterial, logoDescription, logoPath, logo.LogoField1, false, false);
                            }

                            Item.LogosWithImages.Add(newOrderDetailLogo);
                        }
                        catch (Exception ex) {
                            // A failure on one logo is kept on that logo's entry, and the loop
                            // goes on with the next logo.
                            newOrderDetailLogo = new OrderDetailLogo(logo.LogoMaterial, "", "", logo.LogoField1, false, true);
                            Item.LogosWithImages.Add(newOrderDetailLogo);
                        }
                    }
                }
                catch (Exception ex) {
                    itemLogosLoadFailed = true;
                }
                finally {
                    itemLogosAreLoading = false;
                }
            }
            else {
                // No service call on this path; the thumbnail address only adds the thumbnail
                // preset query to the full-size one.
                if (string.IsNullOrEmpty(Item.Image)) {
                    Item.EncodedThumbnailImage = "/images/coming_soon_thumbnail.png";
                    Item.EncodedFullSizedImage = "/images/coming_soon.png";
                } else {
                    Item.EncodedThumbnailImage = "http://s7d4.scene7.com/is/image/TorteNia/" + Item.Image + "?$thumbnail$";
                    Item.EncodedFullSizedImage = "http://s7d4.scene7.com/is/image/TorteNia/" + Item.Image;
                }
            }

            // Needed because nothing awaits this method, so the framework does not re-render by
            // itself once the images and logos arrive.
            StateHasChanged();
        }

        private string GetLogoPlacement(string logoField1) {
            // The key is upper-cased first, so "lc" and "LC" find the same entry.
            return Extensions.LogoPlacements[logoField1.ToUpper()];
        }

        /// <summary>
        /// Sends the logo number, item color, order number, material+color and position as query
        /// values, with ColorUp left empty. A success response's bytes become a PNG data URI usable
        /// directly as an img src; any other status returns an empty string.
        /// </summary>
        private async Task<string> GetLogoPath(OrderTrackingItem orderTrackingItem, LineLogo logo) {
            string logoPath = string.Empty;

            string uri = $"/apis/logo/LogoImageForParent?";
            uri += $"LogoNumber={logo.LogoMaterial}";
            uri += $"&ColorCode={orderTrackingItem.Color}";
            uri += $"&ColorUp=";
            uri += $"&OrderNum={orderTrackingItem.Header.SearchOrder}";
            uri += $"&MaterialColor={orderTrackingItem.Material}{orderTrackingItem.Color}";
            uri += $"&Position={logo.LogoField1}";

            HttpResponseMessage logoPathResponse = await httpClient.GetAsync(uri);
            if (logoPathResponse.IsSuccessStatusCode) {
                logoPath = "data:image/png;base64, " + Convert.ToBase64String(await logoPathResponse.Content.ReadAsByteArrayAsync());
            }

            return logoPath;
        }

        /// <summary>
        /// Returns the deserialized MaterialColorImage on a success status and null otherwise; the
        /// path has no leading slash, so it resolves relative to the HttpClient base address.
        /// </summary>
        private async Task<MaterialColorImage> GetMaterialColorPlacements(string MaterialColor) {
            HttpResponseMessage response = await httpClient.GetAsync($"apis/logo/training/MaterialColor/{MaterialColor}");
            if (response.IsSuccessStatusCode)
                return (await response.Content.ReadFromJsonAsync<MaterialColorImage>());
            else
                return null;
        }

        /// <summary>
        /// Asks for a 150x150 composite of the item with all its logos. On a non-success status it
        /// falls back to the plain thumbnail address without logos.
        /// </summary>
        private async Task<string> GetThumbnailImage(OrderTrackingItem orderTrackingItem) {
            string UnembroideredImage = "http://s7d4.scene7.com/is/image/TorteNia/" + orderTrackingItem.Image + "?$thumbnail$";

            string logosInput = string.Empty;

            foreach (LineLogo logo in orderTrackingItem.Logos) {
                // Builds "material-field," pairs with a trailing comma; logos (A1, LC) and (B2,
                // RC) give "A1-LC,B2-RC,".
                logosInput += $"{logo.LogoMaterial}-{logo.LogoField1},";
            }

            string url = $"/apis/logo/LiveEmbroiderMulti?" +
                                $"LogoString={logosInput}" +
                                $"&MaterialColor={orderTrackingItem.Material}{orderTrackingItem.Color}" +
                                $"&ColorUp=" +
                                $"&OrderNum={orderTrackingItem.Header.SearchOrder}" +
                                $"&Width=150&Height=150" +
                                $"&$thumbnail$";
            var response = await httpClient.GetAsync(url);
            if (response.IsSuccessStatusCode) {
                var responseData = await response.Content.ReadAsByteArrayAsync();
                return "data:image/png;base64, " + Convert.ToBase64String(responseData);
            }
            else {
                return UnembroideredImage;
            }
        }

        private async Task<string> GetFullSizeImage(OrderTrackingItem orderTrackingItem) {
            var LogoImage = string.Empty;

            // Picks the first logo whose material does not start with "lg", ignoring case; a null
            // material never matches. If every logo starts with "lg", the literal text below
            // becomes the full-size image string, and OpenPreview receives it unchanged.
            var Placement = orderTrackingItem.Logos.FirstOrDefault(x => !x.LogoMaterial?.ToLower().StartsWith("lg") ?? false);

            if (Placement == null) {
                return "Image Not Ready Yet";
            }

            string logosInput = string.Empty;

            foreach (LineLogo logo in orderTrackingItem.Logos) {
                logosInput += $"{logo.LogoMaterial}-{logo.LogoField1},";
            }

            // Same request as the thumbnail but at 1500x1500 and without the thumbnail preset.
            string url = $"/apis/logo/LiveEmbroiderMulti?" +
                                $"LogoString={logosInput}" +
                                $"&MaterialColor={orderTrackingItem.Material}{orderTrackingItem.Color}" +
                                $"&ColorUp=" +
                                $"&OrderNum={orderTrackingItem.Header.SearchOrder}" +
                                $"&Width=1500&Height=1500";
            var response = await httpClient.GetAsync(url);
            if (response.IsSuccessStatusCode) {
                var responseData = await response.Content.ReadAsByteArrayAsync();
                LogoImage = "data:image/png;base64, " + Convert.ToBase64String(responseData);
            }
            else    //NON EMBROIDERED ITEM
            {
                LogoImage = "http://s7d4.scene7.com/is/image/TorteNia/" + orderTrackingItem.Image;
            }

            return LogoImage;
        }

        /// <summary>
        /// Returns an empty string for an empty material and for a success response with a null
        /// body or null description. Other statuses return readable error text, which the logo
        /// table then shows as the description.
        /// </summary>
        private async Task<string> GetLogoDescription(string logoMaterial) {
            if (string.IsNullOrEmpty(logoMaterial))
                return string.Empty;

            HttpResponseMessage response = await httpClient.GetAsync($"/apis/logo/LogoDescriptionByNumber?LogoNumber={logoMaterial}");
            if (response.IsSuccessStatusCode) {
                StoredLogo storedLogo = await response.Content.ReadFromJsonAsync<StoredLogo>();
                return storedLogo?.MaterialDescription ?? string.Empty;
            }

            return $"An error occured while loading a description for {logoMaterial}";
        }

        /// <summary>
        /// PlusOrMinus and ShownOrHidden both read Item.IsVisible, so the button glyph and the row
        /// visibility stay in step.
        /// </summary>
        private string PlusOrMinus() {
            if (!Item.IsVisible) {
                return "+";
            }
            else {
                return "-";
            }
        }
        private string ShownOrHidden() {
            if (!Item.IsVisible) {
                return "hidden-row";
            }
            else {
                return "";
            }
        }
        /// <summary>
        /// The flag lives on Item rather than in a component field, so whatever holds the same Item
        /// instance sees the same expanded state.
        /// </summary>
        protected void ToggleItemDetails() {
            Item.IsVisible = !Item.IsVisible;
            StateHasChanged();
        }

        /// <summary>
        /// The image string is passed to the modal as its imageSource.
        /// </summary>
        private async void OpenPreview(string imageSource, string name) {
            var Show = imageSource.ToLower().Contains("image not ready yet");
            var options = new ModalOptions() {
                Size = ModalSize.Custom,
                SizeCustomClass = "modal-seventy-five",
                HideHeader = true,
                HideCloseButton = true

            };

            // The parameter names come from nameof, so they follow the modal's member names if
            // those are renamed.
            var parameters = new ModalParameters();
            parameters.Add(nameof(PreviewModalComponent.imageSource), imageSource);
            parameters.Add(nameof(PreviewModalComponent.itemName), name);
            // Awaits the modal's close, then re-renders; the modal result itself is not used.
            var result = await Modal.Show<PreviewModalComponent>("Preview", parameters, options).Result;
            StateHasChanged();
        }

        protected override async Task OnInitializedAsync() {
            // Not awaited: the task runs on its own, and the first render happens after its first
            // await.
            GetItemDetails();
        }

        /// <summary>
        /// Turns the carrier code and tracking number into a carrier tracking page address. The
        /// code must match one of the switch labels exactly, case included; any other code throws
        /// NotSupportedException, which the catch turns into an empty string.
        /// </summary>
        private string GetShippingUrl(OrderTrackingItem Item) {
            string shippingUrl;
            try {
                string trackingProvider = Item.Tracker;

                Func<string, string> hrefUri = trackingProvider switch {
                    "UPS" => (string delimitedTrackingStrings) => $"https://wwwapps.ups.com/WebTracking/track?trackNums={delimitedTrackingStrings}&track.x=Track",
                    "FEDEX" => (string delimitedTrackingStrings) => $"https://www.fedex.com/fedextrack/summary?trknbr={delimitedTrackingStrings}",
                    "UNITED" => (string delimitedTrackingStrings) => $"https://tools.usps.com/go/TrackConfirmAction_input?tLabels={delimitedTrackingStrings}",
                    "PUROLATOR" => (string delimitedTrackingStrings) => $"https://www.purolator.com/purolator/ship-track/tracking-details.page?pin={delimitedTrackingStrings}",
                    _ => throw new NotSupportedException($"Carrier Service {trackingProvider} is not currently supported.")
                };

                // Trimming strips surrounding whitespace, so " 1Z99 " is sent as "1Z99".
                var tracking = Item.Tracking.Trim();
                shippingUrl = hrefUri(tracking);
            }
            catch (Exception) {
                shippingUrl = string.Empty;
            }

            return shippingUrl;
        }

        /// <summary>
        /// Opens the add-to-cart modal pre-filled with this item's material, color and logos, with
        /// the color drop-down switched off.
        /// </summary>
        private async Task OnReorderClick() {
            if (Item == null) {
                return;
            }

            var options = new ModalOptions() {
                Size = ModalSize.Custom,
                SizeCustomClass = "modal-eighty-eight",
            };

            // The Select lambda writes CartID, LogoField2 and Notes onto each logo it returns;
            // ToList forces that to run before serializing. GetValueOrDefault gives a CartID of 0
            // when the cart has no id yet.
            var logoString = JsonSerializer.Serialize(Item.Logos.Select(x => {
                x.CartID = appState.CartState.CartID.GetValueOrDefault();
                x.LogoField2 = "R";
                // Notes that are already set are kept; otherwise the material-color is used as a
                // prefix, so "ABC123" becomes "ABC123: ".
                x.Notes = string.IsNullOrEmpty(x.Notes) ? $"{x.MaterialColor}: " : x.Notes;
                return x;
            }).ToList());

            AddToCartParameters parameters = new AddToCartParameters() {
                CartDisplayID = null,
                CartId = appState.CartState.CartID,
                MaterialColor = $"{Item.Material}{Item.Color}",
                MaterialDescription = Item.MaterialDescription,
                SiteID = appState.CustomerAccountState.GetCurrentCustomerAccount().SiteId,
                Logos = logoString,
                ShowColorDropDown = false
            };

            var modalParameters = new ModalParameters();
            modalParameters.Add(nameof(AddToCartComponent.Params), parameters);

            // Show is not awaited, so this method returns as soon as the modal opens and nothing
            // here reacts when it closes.
            Modal.Show<AddToCartComponent>("Reorder Item", modalParameters, options);
        }
    }
}
