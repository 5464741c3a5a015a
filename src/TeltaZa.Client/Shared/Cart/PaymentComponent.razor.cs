/*
 * Renders a payment choice between on-account and credit card, then takes the cart down the path
 * the buyer picks. A radio change runs OnPaymentChange, which hides both panels, asks the cart
 * state to verify the cart, and on failure or while freight is being edited clears the choice and
 * unchecks the radios through an imported JS module. Choosing card saves CCD terms, refreshes the
 * cart token and shows the pay URL in an iframe. Choosing account shows a Submit button whose
 * handler verifies again, saves OA terms and navigates to the order summary. Parents can call
 * Refresh, Reset and HideSubmitButton, and Refresh acts only after the first render.
 */
using TeltaZa.Client.Code;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Blazored.Toast.Services;

namespace TeltaZa.Client.Shared.Cart
{
	public class PaymentComponent : ComponentBase, IAsyncDisposable
	{
		/*
		* Payment Types Enum
		* description: possible values for the selected payment method
		*/
		private enum PaymentType
		{
			none,
			card,
			account
		}

		#region Injection
		[Inject] private IJSRuntime JSRuntime { get; set; }
		[Inject] private IToastService toastService { get; set; }
		[Inject] private NavigationManager NavigationManager { get; set; }
		[Inject] private AppState _appState { get; set; }
		#endregion

		#region Parameters
		[Parameter]
		public string PaymentTerms { get; set; }

		[Parameter]
		public Action<string> OnPaymentTermsChange { get; set; }
		#endregion

		#region State Information
		/// <summary>
		/// Decides which radio renders as checked, and is set back to none when verification fails
		/// so neither option stays selected.
		/// </summary>
		private PaymentType paymentType = PaymentType.none;
		private bool showCardInput = false;
		private bool showOnAccount = false;
		/// <summary>
		/// Set from outside through HideSubmitButton; while true the Submit button is not rendered,
		/// even if showOnAccount is true.
		/// </summary>
		private bool isOrderTypeProcessing = false;
		/// <summary>
		/// True only while the cart token is being refreshed after choosing card, which renders the
		/// spinner.
		/// </summary>
		private bool wait = false;
		#endregion

		/// <summary>
		/// Pay URL copied from the cart state after a token refresh; the iframe renders only when
		/// this is non-empty.
		/// </summary>
		private string url = string.Empty;
		/// <summary>
		/// Guards Refresh so that StateHasChanged is not called before the component has rendered
		/// once.
		/// </summary>
		private bool _hasRendered = false;

		/// <summary>
		/// JS module imported in OnInitializedAsync; it unchecks the radios after a failed
		/// selection and is disposed with the component.
		/// </summary>
		private IJSObjectReference _radioModule;

		/// <summary>
		/// Are paymentterms CCD or not
		/// </summary>
		public bool isCCD
		{
			get
			{
				// Exact, case-sensitive comparison; null or any other terms count as not CCD.
				return PaymentTerms == "CCD";
			}
		}

		/// <summary>
		/// Render the payment options
		/// </summary>
		/// <param name="builder"></param>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.AddMarkupContent(0, "<h3>Payment</h3>\n\n");

			builder.OpenElement(1, "div");
			// With CCD terms the on-account radio is static disabled markup with no handler, so
			// only the card option can be picked.
			if (isCCD)
			{
				builder.AddMarkupContent(2, "<input id=\"on-account-payment\" type=\"radio\" name=\"selectedPaymentOption\" disabled>\n\t\t");
				builder.AddMarkupContent(3, "<label for=\"on-account-payment\">On Account</label>");
			}
			if (!isCCD)
			{
				builder.OpenElement(4, "input");
				builder.AddAttribute(5, "id", "on-account-payment");
				builder.AddAttribute(6, "type", "radio");
				builder.AddAttribute(7, "name", "selectedPaymentOption");
				builder.AddAttribute(8, "checked", paymentType == PaymentType.account);
				builder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => OnPaymentChange(PaymentType.account)));
				builder.CloseElement();
				builder.AddMarkupContent(10, "\n\t\t");
				builder.AddMarkupContent(11, "<label for=\"on-account-payment\">On Account</label>");
			}
			builder.CloseElement();
			builder.AddMarkupContent(12, "\n\n");

			builder.OpenElement(13, "div");
			builder.OpenElement(14, "input");
			builder.AddAttribute(15, "id", "credit-card-payment");
			builder.AddAttribute(16, "type", "radio");
			builder.AddAttribute(17, "name", "selectedPaymentOption");
			builder.AddAttribute(18, "checked", paymentType == PaymentType.card);
			builder.AddAttribute(19, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => OnPaymentChange(PaymentType.card)));
			builder.CloseElement();
			builder.AddMarkupContent(20, "\n\t");
			builder.AddMarkupContent(21, "<label for=\"credit-card-payment\">Credit Card</label>");
			builder.CloseElement();

			// The iframe needs both the card flag and a pay URL; a token refresh that leaves
			// PayUrl empty shows nothing.
			if (showCardInput && !string.IsNullOrEmpty(url))
			{
				builder.OpenElement(22, "div");
				builder.AddAttribute(23, "class", "h-100");
				builder.OpenElement(24, "iframe");
				builder.AddAttribute(25, "src", url);
				builder.AddAttribute(26, "style", "height: 600px; width: 400px;");
				builder.CloseElement();
				builder.CloseElement();
			}

			if (showOnAccount && !isOrderTypeProcessing)
			{
				builder.OpenElement(27, "button");
				builder.AddAttribute(28, "class", "btn-cb-secondary");
				builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ProcessOnAccount));
				builder.AddContent(30, "Submit");
				builder.CloseElement();
			}

			if (wait)
			{
				builder.AddMarkupContent(31, "<div class=\"d-flex justify-content-center p-5\"><div class=\"spinner-border\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div></div>");
			}
		}

		/// <summary>
		/// Refresh the component
		/// </summary>
		public void Refresh()
		{
			if (_hasRendered == true)
			{
				Reset();
				StateHasChanged();
			}
		}


		protected override async Task OnInitializedAsync()
		{
			// OnPaymentChange calls into this module when verification fails, so it relies on this
			// import having completed.
			_radioModule = await JSRuntime.InvokeAsync<IJSObjectReference>("import", "./Shared/Cart/PaymentComponent.razor.js");
		}

		protected override void OnAfterRender(bool firstRender)
		{
			if (firstRender == true)
				_hasRendered = true;

			base.OnAfterRender(firstRender);
		}


		/// <summary>
		/// reset the payment component eg hide the card input and the on account submit
		/// </summary>
		public void Reset()
		{
			showCardInput = false;
			showOnAccount = false;
		}
		/// <summary>
		/// Hide Submit Button
		/// </summary>
		/// <param name="value"></param>
		public void HideSubmitButton(bool value)
		{
			isOrderTypeProcessing = value;
		}

		/// <summary>
		/// Process On Account Payments
		/// </summary>
		/// <returns></returns>
		async Task ProcessOnAccount()
		{
			// Verification returns a list of error messages: when it is empty the terms are saved
			// and the page changes, otherwise each message becomes an error toast and nothing is
			// saved.
			var VerifySubmitErrors = await _appState.CartState.VerifyCartCanSubmit(4);

			if (VerifySubmitErrors.Count == 0)
			{
				_appState.CartState.CartHeader.PaymentTerms = "OA";
				await _appState.CartState.UpdateCartHeader();
				NavigationManager.NavigateTo("/OrderSummary");
			}
			if (VerifySubmitErrors.Count > 0)
			{
				VerifySubmitErrors.ForEach(em => toastService.ShowError(em));
			}
		}

		/// <summary>
		/// When Payment Selection Change
		/// </summary>
		/// <param name="payment"></param>
		/// <returns></returns>
		private async Task OnPaymentChange(PaymentType payment)
		{
			paymentType = payment;
			// Both panels are hidden and rendered before the awaited verification, so an old
			// iframe or Submit button is not left on screen while it runs.
			showCardInput = false;
			showOnAccount = false;
			StateHasChanged();

			//Verify cart can be submitted
			var VerifySelectPayment = await _appState.CartState.VerifyCartCanSubmit(4);

			// Freight editing blocks payment even when verification passes. Resetting to none also
			// makes the card and account branches below skip.
			if (VerifySelectPayment.Count > 0 || _appState.CartState.isFreightEditing == true)
			{
				paymentType = PaymentType.none;
				StateHasChanged();
				// Fire-and-forget call into the imported module to uncheck the radio inputs in the
				// browser; the returned task is not awaited.
				_ = _radioModule.InvokeVoidAsync("uncheckPayments");

				VerifySelectPayment.ForEach(em => toastService.ShowError(em));

				if (_appState.CartState.isFreightEditing == true)
				{
					toastService.ShowError("Please complete selecting freight options.");
				}
			}

			if (paymentType == PaymentType.card)
			{
				// Terms are saved to the cart header before the token refresh. The spinner then
				// shows until PayUrl is read and the iframe can render.
				_appState.CartState.CartHeader.PaymentTerms = "CCD";
				await _appState.CartState.UpdateCartHeader();
				wait = true;
				StateHasChanged();
				await _appState.CartState.RefreshCartToken();
				url = _appState.CartState.PayUrl;
				wait = false;
				showCardInput = true;
				// The parent is told the new terms once the URL is in place. The account branch
				// reports OA without saving the header, which happens only on Submit.
				OnPaymentTermsChange?.Invoke("CCD");
			}

			if (paymentType == PaymentType.account)
			{
				showOnAccount = true;
				OnPaymentTermsChange?.Invoke("OA");
			}

			StateHasChanged();
		}

		async ValueTask IAsyncDisposable.DisposeAsync()
		{
			// Null when disposal comes before the import has completed.
			if (_radioModule is not null)
			{
				await _radioModule.DisposeAsync();
			}
		}

	}
}
