/*
 * Renders one logo on a cart line, either as an editable form or as read-only text with a preview
 * image, and keeps the bound LineLogo in step with the user's choices. Data comes in through the
 * Form parameter: OnParametersSetAsync turns its codes into placement and color text, and fetches
 * the description and a base64 preview image over HttpClient whenever a different LineLogo
 * arrives. In edit mode, OnInitializedAsync builds an EditContext, hands the parent a validation
 * delegate through LogoAdditionForm, and loads the account's logos through ShowEdit to fill the
 * description list. The selection handlers write straight into Form's LogoMaterial, LogoField1 and
 * LogoField2, then notify the parent through PropagateStateUpdate or re-render locally. Edit must
 * already be true when the component initializes, because FormContext is created only at that
 * point.
 */
namespace TeltaZa.Client.Shared.Cart.Logo
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Net.Http;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Components;
    using System.Net.Http.Json;
    using TeltaZa.Client.Models;
    using TeltaZa.Client.Code;
    using Microsoft.AspNetCore.Components.Forms;
    using TeltaZa.Client.Shared.General;
    using TeltaZa.Shared.Models.Cart;
    using TeltaZa.Shared.Models.Logos;
    using static TeltaZa.Shared.Extensions;

    /// <summary>
    /// Holds no model of its own: every choice made in the form is written into the LineLogo passed
    /// as Form, which the parent also holds.
    /// </summary>
    public class LogoItemComponent : ComponentBase
    {
        /// <summary>
        /// Builds one of two layouts: the editable EditForm, or a static card that shows the
        /// already resolved LogoDescription, LogoPlacement and LogoColorUp strings.
        /// </summary>
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Edit alone is not enough: a logo whose Notes mark it as disabled falls through to
            // the read-only card even when the parent asks for editing.
            if (Edit && !InputIsDisabled)
            {
                // The EditForm is bound to FormContext, which OnInitializedAsync creates only when
                // Edit is true, so this branch depends on Edit having been set at initialization.
                __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.EditForm>(0);
                __builder.AddAttribute(1, "EditContext", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.Forms.EditContext>(FormContext));
                __builder.AddAttribute(2, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment<global::Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (__builder2) => {
                    __builder2.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.DataAnnotationsValidator>(3);
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(4, "\n\t\t");
                    __builder2.OpenElement(5, "div");
                    __builder2.AddAttribute(6, "class", "card-body w-100");
                    __builder2.AddAttribute(7, "b-691f9qdzvm");
                    __builder2.OpenElement(8, "div");
                    __builder2.AddAttribute(9, "class", "row");
                    __builder2.AddAttribute(10, "b-691f9qdzvm");
                    __builder2.OpenElement(11, "div");
                    __builder2.AddAttribute(12, "class", "col-xl-3 col-md-4 col-12");
                    __builder2.AddAttribute(13, "b-691f9qdzvm");
                    __builder2.AddMarkupContent(14, "<label class=\"fw-bold\" b-691f9qdzvm>Logo Image</label>");
                    // The spinner takes priority over the image. GetLogoImage sets the flag and
                    // re-renders, so while a fetch is in progress the old image is hidden.
                    if (LogoImageIsLoading)
                    {
                        __builder2.OpenComponent<global::TeltaZa.Client.Shared.LoadingSpinner>(15);
                        __builder2.AddAttribute(16, "Text", "Loading Logo...");
                        __builder2.CloseComponent();
                    }
                    else if (!string.IsNullOrEmpty(LogoDescription) || !string.IsNullOrEmpty(LogoImageSource))
                    {
                        __builder2.OpenElement(17, "img");
                        __builder2.AddAttribute(18, "class", "logoImage d-block");
                        __builder2.AddAttribute(19, "src", LogoImageSource);
                        __builder2.AddAttribute(20, "alt", LogoDescription);
                        __builder2.AddAttribute(21, "b-691f9qdzvm");
                        __builder2.CloseElement();
                    }
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(22, "\n\n\t\t\t\t");
                    __builder2.OpenElement(23, "div");
                    __builder2.AddAttribute(24, "class", "col-xl-9 col-md-8 col-12");
                    __builder2.AddAttribute(25, "b-691f9qdzvm");
                    __builder2.OpenElement(26, "div");
                    __builder2.AddAttribute(27, "class", "row gy-3");
                    __builder2.AddAttribute(28, "b-691f9qdzvm");
                    __builder2.OpenElement(29, "div");
                    __builder2.AddAttribute(30, "class", "col-md-6 col-12");
                    __builder2.AddAttribute(31, "b-691f9qdzvm");
                    __builder2.AddMarkupContent(32, "<label class=\"fw-bold\" b-691f9qdzvm>Logo Description</label>");
                    // AccountLogos stays null until ShowEdit finishes, so the description dropdown
                    // and its validation message appear only after the account's logo list has
                    // loaded.
                    if (AccountLogos != null)
                    {
                        // Bound to Form.LogoMaterial. A change is routed through HandleLogoChange
                        // rather than a plain assignment, so that the parent update, the pricing
                        // callback and the image fetch all run.
                        __Blazor.TeltaZa.Client.Shared.Cart.Logo.LogoItemComponent.TypeInference.CreateInputSelect_0<string>(__builder2, 33, 34, "form-select", 35, Form.LogoMaterial, 36, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, value => HandleLogoChange(value)), 37, () => Form.LogoMaterial, 38, (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.AddMarkupContent(39, "<option class=\"option\" value b-691f9qdzvm></option>");
                            foreach (var logo in AccountLogos)
                            {
                                __builder3.OpenElement(40, "option");
                                __builder3.AddAttribute(41, "class", "option");
                                __builder3.AddAttribute(42, "value", logo.MaterialNumber);
                                // An option is disabled if its material number appears in
                                // UnavailableLogos. It stays listed, so a logo the line already
                                // uses still displays by name.
                                __builder3.AddAttribute(43, "disabled", UnavailableLogos.Any(unavailable => unavailable == logo.MaterialNumber));
                                __builder3.AddAttribute(44, "b-691f9qdzvm");
                                __builder3.AddContent(45, logo.MaterialDescription);
                                __builder3.CloseElement();
                            }
                        }));
                        __builder2.AddMarkupContent(46, "\n\t\t\t\t\t\t\t\t");
                        __Blazor.TeltaZa.Client.Shared.Cart.Logo.LogoItemComponent.TypeInference.CreateValidationMessage_1<string>(__builder2, 47, 48, () => Form.LogoMaterial);
                    }
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(49, "\n\n\t\t\t\t\t\t");
                    __builder2.OpenElement(50, "div");
                    __builder2.AddAttribute(51, "class", "col-md-6 col-12");
                    __builder2.AddAttribute(52, "b-691f9qdzvm");
                    __builder2.AddMarkupContent(53, "<label class=\"fw-bold\" b-691f9qdzvm>Logo Location</label>\n\t\t\t\t\t\t\t");
                    // Bound to Form.LogoField1, which holds a key of LogoPlacements. The visible
                    // text is that key's value.
                    __Blazor.TeltaZa.Client.Shared.Cart.Logo.LogoItemComponent.TypeInference.CreateInputSelect_2<string>(__builder2, 54, 55, "form-select", 56, Form.LogoField1, 57, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, value => HandlePlacementChange(value)), 58, () => Form.LogoField1, 59, (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenElement(60, "option");
                        __builder3.AddAttribute(61, "class", "option");
                        __builder3.AddAttribute(62, "value", "");
                        // The blank option is marked selected only while no placement is chosen.
                        // Each keyed option below sets its own selected flag by comparing its key
                        // with LogoField1.
                        __builder3.AddAttribute(63, "selected", string.IsNullOrEmpty(Form.LogoField1));
                        __builder3.AddAttribute(64, "b-691f9qdzvm");
                        // Keying each option lets the placement list be reordered or filtered
                        // without the rendered options getting mixed up with one another.
                        __builder3.SetKey(null);
                        __builder3.CloseElement();
                        // A placement is listed if it is not unavailable, or if it is the one this
                        // logo already uses. Example: unavailable {"A","B"} with LogoField1 "B"
                        // lists every key except "A", so the current choice is never removed from
                        // its own dropdown.
                        foreach (var Key in LogoPlacements.Where(x => UnavailableLogoPlacements.Contains(x.Key) == false || (UnavailableLogoPlacements.Contains(Form.LogoField1) && Form.LogoField1 == x.Key)))
                        {
                            __builder3.OpenElement(65, "option");
                            __builder3.AddAttribute(66, "class", "option");
                            __builder3.AddAttribute(67, "value", Key.Key);
                            __builder3.AddAttribute(68, "selected", Form.LogoField1 == Key.Key);
                            __builder3.AddAttribute(69, "b-691f9qdzvm");
                            __builder3.SetKey(Key.Key);
                            __builder3.AddContent(70, Key.Value);
                            __builder3.CloseElement();
                        }
                    }));
                    __builder2.AddMarkupContent(71, "\n\t\t\t\t\t\t\t");
                    __Blazor.TeltaZa.Client.Shared.Cart.Logo.LogoItemComponent.TypeInference.CreateValidationMessage_3<string>(__builder2, 72, 73, () => Form.LogoField1);
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(74, "\n\n\t\t\t\t\t\t");
                    __builder2.OpenElement(75, "div");
                    __builder2.AddAttribute(76, "class", "col-md-6 col-12");
                    __builder2.AddAttribute(77, "b-691f9qdzvm");
                    // A SelectTooltip typed on LogoColorInstruction. It reads and writes the enum,
                    // while Form stores a string code in LogoField2.
                    __builder2.OpenComponent<global::TeltaZa.Client.Shared.General.SelectTooltip<global::TeltaZa.Shared.Models.Logos.LogoColorInstruction>>(78);
                    __builder2.AddAttribute(79, "Label", "Logo Color Instruction");
                    __builder2.AddAttribute(80, "id", "logo-color-instruction-select");
                    __builder2.AddAttribute(81, "aria-label", "Select instructions for the coloration of this logo");
                    // _colorInstruction is computed from LogoField2 on each read, so the dropdown
                    // always reflects the stored code rather than a separate local value.
                    __builder2.AddAttribute(82, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::TeltaZa.Shared.Models.Logos.LogoColorInstruction>>(_colorInstruction));
                    __builder2.AddAttribute(83, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.Nullable<global::TeltaZa.Shared.Models.Logos.LogoColorInstruction>>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.Nullable<global::TeltaZa.Shared.Models.Logos.LogoColorInstruction>>(this, HandleColorInstructionChange)));
                    __builder2.AddAttribute(84, "ValueExpression", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Linq.Expressions.Expression<global::System.Func<global::System.Nullable<global::TeltaZa.Shared.Models.Logos.LogoColorInstruction>>>>(() => _colorInstruction));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(85, "\n\t\t\t\t\t\t\t");
                    // The messages shown are the ones recorded against LogoField2, the string
                    // field behind the color dropdown.
                    __Blazor.TeltaZa.Client.Shared.Cart.Logo.LogoItemComponent.TypeInference.CreateValidationMessage_4<string>(__builder2, 86, 87, () => Form.LogoField2);
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    // A line being newly added gets no Remove button. Only existing logos can be
                    // removed from here.
                    if (!IsNewAddition)
                    {
                        __builder2.OpenElement(88, "div");
                        __builder2.AddAttribute(89, "class", "d-flex justify-content-end");
                        __builder2.AddAttribute(90, "b-691f9qdzvm");
                        __builder2.OpenElement(91, "button");
                        __builder2.AddAttribute(92, "type", "button");
                        // Passes the whole Form object to the parent's OnRemoveLogo, so the parent
                        // can tell which logo to drop.
                        __builder2.AddAttribute(93, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => RemoveLogo()));
                        __builder2.AddAttribute(94, "class", "btn-cb-secondary");
                        __builder2.AddAttribute(95, "b-691f9qdzvm");
                        __builder2.AddContent(96, "Remove");
                        __builder2.CloseElement();
                        __builder2.CloseElement();
                    }
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }
                ));
                __builder.CloseComponent();
            }
            else
            {
                // Read-only view: shows the text fields that OnParametersSetAsync resolved, with
                // no inputs and no EditContext.
                __builder.OpenElement(97, "div");
                __builder.AddAttribute(98, "class", "card-body");
                __builder.AddAttribute(99, "b-691f9qdzvm");
                __builder.OpenElement(100, "div");
                __builder.AddAttribute(101, "class", "row");
                __builder.AddAttribute(102, "b-691f9qdzvm");
                __builder.OpenElement(103, "div");
                __builder.AddAttribute(104, "class", "col-xl-3 col-md-4 col-12");
                __builder.AddAttribute(105, "b-691f9qdzvm");
                // Unlike edit mode, the "Logo Image" label is written only together with an image,
                // so a logo with nothing to show gets an empty column.
                if (LogoImageIsLoading)
                {
                    __builder.OpenComponent<global::TeltaZa.Client.Shared.LoadingSpinner>(106);
                    __builder.AddAttribute(107, "Text", "Loading Logo...");
                    __builder.CloseComponent();
                }
                else if (!string.IsNullOrEmpty(LogoDescription) || !string.IsNullOrEmpty(LogoImageSource))
                {
                    __builder.AddMarkupContent(108, "<label class=\"fw-bold\" b-691f9qdzvm>Logo Image</label>\n\t\t\t\t\t");
                    __builder.OpenElement(109, "img");
                    __builder.AddAttribute(110, "class", "logoImage d-block");
                    __builder.AddAttribute(111, "src", LogoImageSource);
                    __builder.AddAttribute(112, "alt", LogoDescription);
                    __builder.AddAttribute(113, "b-691f9qdzvm");
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.AddMarkupContent(114, "\n\t\t\t");
                __builder.OpenElement(115, "div");
                __builder.AddAttribute(116, "class", "col-xl-9 col-md-8 col-12");
                __builder.AddAttribute(117, "b-691f9qdzvm");
                __builder.OpenElement(118, "div");
                __builder.AddAttribute(119, "class", "row gx-1 gy-3");
                __builder.AddAttribute(120, "b-691f9qdzvm");
                __builder.OpenElement(121, "div");
                __builder.AddAttribute(122, "class", "col-md-6 col-12");
                __builder.AddAttribute(123, "b-691f9qdzvm");
                __builder.AddMarkupContent(124, "<label class=\"fw-bold\" b-691f9qdzvm>Logo Description</label>\n\t\t\t\t\t\t");
                __builder.OpenElement(125, "div");
                __builder.AddAttribute(126, "b-691f9qdzvm");
                __builder.AddContent(127, LogoDescription);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(128, "\n\n\t\t\t\t\t");
                __builder.OpenElement(129, "div");
                __builder.AddAttribute(130, "class", "col-md-6 col-12");
                __builder.AddAttribute(131, "b-691f9qdzvm");
                __builder.AddMarkupContent(132, "<label class=\"fw-bold\" b-691f9qdzvm>Logo Location</label>\n\t\t\t\t\t\t");
                __builder.OpenElement(133, "div");
                __builder.AddAttribute(134, "b-691f9qdzvm");
                // This is the placement's display text, not the stored key. It stays null when
                // LogoField1 is empty or not found in LogoPlacements.
                __builder.AddContent(135, LogoPlacement);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(136, "\n\n\t\t\t\t\t");
                __builder.OpenElement(137, "div");
                __builder.AddAttribute(138, "class", "col-md-6 col-12");
                __builder.AddAttribute(139, "b-691f9qdzvm");
                __builder.AddMarkupContent(140, "<label class=\"fw-bold\" b-691f9qdzvm>Logo Color Instructions</label>\n\t\t\t\t\t\t");
                __builder.OpenElement(141, "div");
                __builder.AddAttribute(142, "b-691f9qdzvm");
                // This is the description of the color instruction. It stays null when LogoField2
                // is empty or "NONE".
                __builder.AddContent(143, LogoColorUp);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }

    /// <summary>
    /// Required. Read and written directly by the handlers, so the parent sees every change without
    /// a callback carrying the value.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public LineLogo Form { get; set; } = default!;

    [Parameter]
    public bool Edit { get; set; }

    [Parameter]
    public bool IsNewAddition { get; set; }

    /// <summary>
    /// Called with Form when Remove is clicked. If it is null, the click does nothing.
    /// </summary>
    [Parameter]
    public Action<LineLogo>? OnRemoveLogo { get; set; }

    /// <summary>
    /// In order to maintain the parent's knoweldge of the form state we need to communicate up that we updated something on our local state
    /// </summary>
    [Parameter]
    public Action? PropagateStateUpdate { get; set; }

    /// <summary>
    /// Started without being awaited after a new logo material is chosen, so pricing runs alongside
    /// the image request.
    /// </summary>
    [Parameter]
    public Func<Task>? HandleLogoPricingChange { get; set; }

    /// <summary>
    /// Supplies the object that the EditContext validates, and receives the Validate delegate so
    /// the parent can trigger validation itself.
    /// </summary>
    [Parameter]
    public LogoAddition LogoAdditionForm { get; set; } = new LogoAddition();

    /// <summary>
    /// Material numbers whose options are rendered disabled in the description dropdown.
    /// </summary>
    [Parameter]
    public List<string>? UnavailableLogos { get; set; } = new List<string>();

    /// <summary>
    /// Placement keys hidden from the location dropdown, except the one Form already uses.
    /// </summary>
    [Parameter]
    public List<string>? UnavailableLogoPlacements { get; set; } = new List<string>();

    [Inject]
    private AppState _appState { get; set; } = null!;

    [Inject]
    private HttpClient _httpClient { get; set; } = null!;

    /// <summary>
    /// A case-insensitive match inside Notes turns this logo read-only. A null Notes is treated as
    /// empty, giving false.
    /// </summary>
    private bool InputIsDisabled => (Form?.Notes ?? "").ToLower().Contains("fanshop");

    /// <summary>
    /// Set only inside GetLogoImage. Its finally block clears the flag again, even if the request
    /// throws.
    /// </summary>
    private bool LogoImageIsLoading = false;

    /// <summary>
    /// Null outside edit mode. Validate dereferences it without a check, so Validate must only be
    /// reached for an instance that initialized with Edit true.
    /// </summary>
    private EditContext? FormContext;
    private bool ValidationHasRun = false;

    /// <summary>
    /// Sorted by MaterialDescription in ShowEdit. Null until then, which hides the description
    /// dropdown.
    /// </summary>
    public IReadOnlyList<StoredLogo>? AccountLogos;

    public string? LogoImageSource { get; set; }

    public string? LogoDescription { get; set; }

    public string? LogoPlacement { get; set; }

    public string? LogoColorUp { get; set; }

    /// <summary>
    /// Has no setter: changes go through HandleColorInstructionChange, which writes LogoField2, and
    /// this value is derived again on the next read.
    /// </summary>
    private LogoColorInstruction? _colorInstruction
    {
        get
        {
            return GetLogoColorInstructionEnum();
        }
    }

    /// <summary>
    /// The Form that was last resolved. OnParametersSetAsync compares the incoming Form with it, to
    /// skip refetching when the parent re-renders with the same logo.
    /// </summary>
    private LineLogo? PrevLogo { get; set; }

    /// <summary>
    /// In edit mode the edit context is built before the logo list is loaded, so the form has it
    /// in the render made while the list is pending. Field changes are passed straight to the
    /// parent.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        if (Edit)
        {
            // Validation targets LogoAdditionForm.AccountBoundLogo, not Form, so the rules
            // enforced are the ones on that object.
            FormContext = new EditContext(LogoAdditionForm.AccountBoundLogo);

            // Hands the parent a delegate that runs validation on this component's context. It
            // must be assigned before the first await, so it exists even while logos are still
            // loading.
            LogoAdditionForm.ValidateForm = Validate;

            // Any field edit inside the form is reported to the parent at once, so the parent's
            // view of the form state stays current.
            FormContext.OnFieldChanged += (_, _) =>
            {
                PropagateStateUpdate?.Invoke();
            };

            // ShowEdit re-renders when the logo list arrives. Until then the form renders with its
            // dropdown hidden.
            await ShowEdit();
        }
    }

    /// <summary>
    /// I would normally do this logic in OnInitializedAsync but since we are overloading a component with two
    /// different models (readonly or editing) we want to only grab the image if changed or on demand by the nature
    /// of whether the inline or modal is opened
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        // With no material there is nothing to look up. When Form equals the last one resolved,
        // the text and image already match it.
        if (string.IsNullOrEmpty(Form.LogoMaterial) || (Form == PrevLogo))
        {
            return;
        }

        // Recorded before the awaits below, so a second parameter set arriving mid-fetch with the
        // same Form returns early instead of starting another fetch.
        PrevLogo = Form;

        // LogoField1 is a key into LogoPlacements. An unknown or empty key leaves LogoPlacement
        // null rather than showing the raw code.
        string? LogoPlacementValue = !string.IsNullOrEmpty(Form.LogoField1) && LogoPlacements.TryGetValue(Form.LogoField1, out var val) ? val : null;

        LogoPlacement = LogoPlacementValue;

        // Trimming means a padded "NONE " also counts as no instruction. Any other code is turned
        // into an enum, and the text shown is the enum's description, or null if the code is not
        // known.
        string? LogoColorUpValue = !string.IsNullOrEmpty(Form.LogoField2) && Form.LogoField2.Trim() != "NONE" ? GetLogoColorInstructionEnum()?.GetDescription() : null;

        LogoColorUp = LogoColorUpValue;

        // The description is fetched before the image, so it is ready for the alt text by the time
        // the image loads.
        LogoDescription = await GetLogoDescription(Form.LogoMaterial);

        // The image service takes only the digits of the material, e.g. "X12Y3" becomes "123".
        string LogoNumber = new string(Form.LogoMaterial.Where(char.IsDigit).ToArray());

        LogoImageSource = await GetLogoImage(LogoNumber);
    }

    /// <summary>
    /// Marks that validation has been attempted, then returns whether FormContext holds no
    /// validation messages.
    /// </summary>
    private bool Validate()
    {
        ValidationHasRun = true;

        return FormContext!.Validate();
    }

    /// <summary>
    /// Maps the string code in LogoField2 to the enum through LogoColorUps. A null or unknown code
    /// yields null, which leaves the dropdown with no selection.
    /// </summary>
    private LogoColorInstruction? GetLogoColorInstructionEnum()
    {
        if (Form.LogoField2 == null) { return null; };

        if (global::TeltaZa.Shared.Extensions.LogoColorUps.TryGetValue(Form.LogoField2, out var LogoColorUp))
        {
            return LogoColorUp;
        }

        return null;
    }

    /// <summary>
    /// Event to call when the user selects an instruction from the drop down
    /// </summary>
    private async Task HandleColorInstructionChange(LogoColorInstruction? ColorUp)
    {
        // Reverse lookup: the first entry in LogoColorUps whose value equals the chosen
        // instruction supplies the code stored in LogoField2.
        Form.LogoField2 = global::TeltaZa.Shared.Extensions.LogoColorUps.Where(x => x.Value == ColorUp).FirstOrDefault().Key;

        // Only re-renders locally, which is enough to refresh the dropdown, since
        // _colorInstruction is read again from LogoField2.
        StateHasChanged();
    }

    /// <summary>
    /// Stores the chosen placement key, which may be empty for the blank option, and tells the
    /// parent the form has changed.
    /// </summary>
    private void HandlePlacementChange(string? Placement)
    {
        Form.LogoField1 = Placement;

        PropagateStateUpdate?.Invoke();
    }

    /// <summary>
    /// Requests and sets (upon success) the preview image using the logo material from a given
    /// logo in the users list of logos
    /// </summary>
    /// <param name="LogoNumber">e.g LPL0629 or LPL0182E</param>
    public async Task HandleLogoChange(string? LogoNumber)
    {
        // Parent notification and pricing happen only for a real change. Choosing the same logo
        // again, or the blank option, leaves LogoMaterial as it was.
        if (!string.IsNullOrEmpty(LogoNumber) && Form.LogoMaterial != LogoNumber) 
        { 
            Form.LogoMaterial = LogoNumber;

            PropagateStateUpdate?.Invoke();

            if (HandleLogoPricingChange != null)
            {
                // The returned task is discarded, so pricing finishes on its own and its failures
                // are not seen here.
                _ = HandleLogoPricingChange.Invoke();
            }
        }

        // The image is fetched for any non-null value, including an unchanged or empty selection.
        // The number is stripped to digits, as in OnParametersSetAsync.
        if (LogoNumber != null)
        {
            LogoImageSource = await GetLogoImage(new string(LogoNumber.Where(char.IsDigit).ToArray()));
        }

        StateHasChanged();
    }

    /// <summary>
    /// Returns a data URI built from the response body, or an empty string when the service answers
    /// with a non-success status. Exceptions from the request are passed on to the caller after the
    /// loading flag is reset.
    /// </summary>
    public async Task<string?> GetLogoImage(string LogoNumber)
    {
        try
        {
            LogoImageIsLoading = true;

            HttpResponseMessage LogoImage;

            // When the line has a MaterialColor, a color-specific endpoint is called with both
            // that value and a code taken from it. Otherwise only the logo number is sent.
            if (!string.IsNullOrEmpty(Form.MaterialColor))
            {
                // The color code is everything after the first eight characters. Example:
                // "ABCDEFGH1234" gives "1234", and a value of eight characters or fewer gives "".
                string ColorCode = Form.MaterialColor.Length > 8 ? Form.MaterialColor.Substring(8, Form.MaterialColor.Length - 8) : "";

                LogoImage = await _httpClient.GetAsync($"/apis/logo/LogoImageForParent?LogoNumber={LogoNumber}&ColorCode={ColorCode}&MaterialColor={Form.MaterialColor}");
            }
            else
            {
                LogoImage = await _httpClient.GetAsync("/apis/logo/LogoImage?LogoNumber=" + LogoNumber);
            }

            // The body is read as raw bytes and base64-encoded into a PNG data URI, which the img
            // src can use directly.
            if (LogoImage.IsSuccessStatusCode)
            {
                byte[] imageData = await LogoImage.Content.ReadAsByteArrayAsync();

                return "data:image/png;base64, " + Convert.ToBase64String(imageData);
            }

            return string.Empty;
        }
        finally
        {
            // Clearing the flag in finally and re-rendering ensures the spinner is replaced by the
            // result, or by nothing, on every path, including a thrown request.
            LogoImageIsLoading = false;

            StateHasChanged();
        }
    }

    /// <summary>
    /// Returns the description reported by the service for the digits of LogoNumber. An empty
    /// number, a failed status or a null JSON body each return an empty string.
    /// </summary>
    public async Task<string?> GetLogoDescription(string LogoNumber)
    {
        string? Description = string.Empty;

        // Computed before the emptiness check, so LogoNumber must not be null here, even though an
        // empty string is accepted.
        string OnlyNumbers = new string(LogoNumber.Where(char.IsDigit).ToArray());

        if (!string.IsNullOrEmpty(LogoNumber))
        {
            var Response = await _httpClient.GetAsync("/apis/logo/LogoDescriptionByNumber?LogoNumber=" + OnlyNumbers);

            if (Response.IsSuccessStatusCode)
            {
                // The JSON body is read into descriptionResult. Only its materialDescription is
                // used.
                descriptionResult? Result = await Response.Content.ReadFromJsonAsync<descriptionResult>();

                if (Result != null)
                {
                    Description = Result.materialDescription;
                }
            }
        }

        return Description;
    }

    /// <summary>
    /// Shape of the description endpoint's JSON reply. Both properties are nullable, so a missing
    /// field simply stays null.
    /// </summary>
    public class descriptionResult
    {
        public string? materialNumber { get; set; }
        public string? materialDescription { get; set; }
    }

    /// <summary>
    /// Fetches the logos to present in the available option list
    /// </summary>
    public async Task ShowEdit()
    {
        // Replaces any earlier list with the account's logos, as provided by AppState.
        AccountLogos = await _appState.GetAccountIDLogos();

        // Sorted alphabetically by description, so the dropdown options appear in that order.
        AccountLogos = AccountLogos.OrderBy(x => x.MaterialDescription).ToList();

        StateHasChanged();
    }

    /// <summary>
    /// Calling up to the Parent for the Remove State
    /// </summary>
    public async Task RemoveLogo() => OnRemoveLogo?.Invoke(Form);
    }
}

namespace __Blazor.TeltaZa.Client.Shared.Cart.Logo.LogoItemComponent
{
    /// <summary>
    /// Static helpers that add an InputSelect&lt;string&gt; or a ValidationMessage&lt;string&gt; to
    /// a render tree. Each attribute is added at the sequence number its caller passes in.
    /// </summary>
    internal static class TypeInference
    {
        /// <summary>
        /// Opens an InputSelect&lt;string&gt; with its class, its value, its change callback, the
        /// expression naming the bound field and its option content, then closes it.
        /// </summary>
        public static void CreateInputSelect_0<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.String __arg0, int __seq1, global::System.String __arg1, int __seq2, global::Microsoft.AspNetCore.Components.EventCallback<global::System.String> __arg2, int __seq3, global::System.Linq.Expressions.Expression<global::System.Func<global::System.String>> __arg3, int __seq4, global::Microsoft.AspNetCore.Components.RenderFragment __arg4)
        {
        __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.InputSelect<global::System.String>>(seq);
        __builder.AddAttribute(__seq0, "class", __arg0);
        __builder.AddAttribute(__seq1, "Value", __arg1);
        __builder.AddAttribute(__seq2, "ValueChanged", __arg2);
        __builder.AddAttribute(__seq3, "ValueExpression", __arg3);
        __builder.AddAttribute(__seq4, "ChildContent", __arg4);
        __builder.CloseComponent();
        }
        /// <summary>
        /// Adds a ValidationMessage&lt;string&gt; whose For expression picks the field whose
        /// messages it shows.
        /// </summary>
        public static void CreateValidationMessage_1<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.Linq.Expressions.Expression<global::System.Func<global::System.String>> __arg0)
        {
        __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.ValidationMessage<global::System.String>>(seq);
        __builder.AddAttribute(__seq0, "For", __arg0);
        __builder.CloseComponent();
        }
        public static void CreateInputSelect_2<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.String __arg0, int __seq1, global::System.String __arg1, int __seq2, global::Microsoft.AspNetCore.Components.EventCallback<global::System.String> __arg2, int __seq3, global::System.Linq.Expressions.Expression<global::System.Func<global::System.String>> __arg3, int __seq4, global::Microsoft.AspNetCore.Components.RenderFragment __arg4)
        {
        __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.InputSelect<global::System.String>>(seq);
        __builder.AddAttribute(__seq0, "class", __arg0);
        __builder.AddAttribute(__seq1, "Value", __arg1);
        __builder.AddAttribute(__seq2, "ValueChanged", __arg2);
        __builder.AddAttribute(__seq3, "ValueExpression", __arg3);
        __builder.AddAttribute(__seq4, "ChildContent", __arg4);
        __builder.CloseComponent();
        }
        public static void CreateValidationMessage_3<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.Linq.Expressions.Expression<global::System.Func<global::System.String>> __arg0)
        {
        __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.ValidationMessage<global::System.String>>(seq);
        __builder.AddAttribute(__seq0, "For", __arg0);
        __builder.CloseComponent();
        }
        public static void CreateValidationMessage_4<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.Linq.Expressions.Expression<global::System.Func<global::System.String>> __arg0)
        {
        __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.ValidationMessage<global::System.String>>(seq);
        __builder.AddAttribute(__seq0, "For", __arg0);
        __builder.CloseComponent();
        }
    }
}
