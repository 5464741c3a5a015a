/*
 * Shows a promo code input for the current cart and lets the buyer apply a code or remove the
 * applied one through the shared cart state. Load fetches the cart's promo code and marks it
 * applied when its key is positive. Load is subscribed to the cart state's change event, so it
 * reruns whenever the cart changes, and it is unsubscribed on disposal.
 */
using TeltaZa.Client.Code;
using TeltaZa.Shared.Models.Orders;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace TeltaZa.Client.Shared.Cart
{
	public class PromoCodeCartComponent : ComponentBase, IAsyncDisposable
	{
		#region Injection
		[Inject] private AppState appState { get; set; }
		#endregion
		#region Parameters
		[Parameter]
		public Action OnFreightChanged { get; set; }

		#endregion

		public WebPromoCode promoCode = new WebPromoCode();

		private string errors;
		/// <summary>
		/// Starts true so the first render shows the wait text until Load finishes.
		/// </summary>
		private bool loading = true;
		/// <summary>
		/// Locks the input and replaces the Apply button with a remove button.
		/// </summary>
		private bool codeApplied = false;

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			if (loading)
			{
				builder.AddMarkupContent(0, "<span>please wait...</span>");
				return;
			}

			builder.OpenElement(1, "div");
			builder.AddAttribute(2, "class", "input-group");
			builder.OpenElement(3, "input");
			// Pressing Enter or NumpadEnter in the box applies the code, the same as the Apply
			// button.
			builder.AddAttribute(4, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, Enter));
			builder.AddAttribute(5, "class", "form-control");
			builder.AddAttribute(6, "disabled", codeApplied);
			builder.AddAttribute(7, "value", BindConverter.FormatValue(promoCode.PromoCodeName));
			// Binds on every input event rather than on change, so PromoCodeName is already
			// current when Enter is pressed.
			builder.AddAttribute(8, "oninput", EventCallback.Factory.CreateBinder(this, value => promoCode.PromoCodeName = value, promoCode.PromoCodeName));
			builder.SetUpdatesAttributeName("value");
			builder.CloseElement();

			if (codeApplied)
			{
				builder.OpenElement(9, "button");
				builder.AddAttribute(10, "class", "btn btn-sm bi bi-trash btn-danger");
				builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RemovePromoCode));
				builder.CloseElement();
			}
			else
			{
				builder.OpenElement(12, "button");
				builder.AddAttribute(13, "class", "btn btn-sm btn-success");
				builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ApplyPromoCode));
				builder.AddContent(15, "Apply");
				builder.CloseElement();
			}
			builder.CloseElement();
			builder.AddMarkupContent(16, "\n\t");

			builder.OpenElement(17, "div");
			builder.AddAttribute(18, "class", "row");
			builder.OpenElement(19, "div");
			builder.AddAttribute(20, "class", "col");
			builder.OpenElement(21, "span");
			builder.AddAttribute(22, "class", "text-danger");
			builder.AddContent(23, errors);
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
		}

		protected override async Task OnInitializedAsync()
		{
			appState.CartState.OnCartStateChangedAsync += Load;
			await Load();
		}

		protected async Task Load()
		{
			loading = true;
			// Clearing the code before the fetch leaves the input blank when there is no cart
			// (CartID 0 or less), and codeApplied keeps its last value in that case.
			promoCode = new WebPromoCode();
			errors = string.Empty;
			StateHasChanged();

			if (appState.CartState.CartID > 0)
			{
				promoCode = await appState.CartState.GetPromoCode();
				if (promoCode.PromoCodeKey > 0)
				{
					codeApplied = true;
				}
				else
				{
					codeApplied = false;
				}
			}
			loading = false;
			StateHasChanged();
		}

		async ValueTask IAsyncDisposable.DisposeAsync()
		{
			appState.CartState.OnCartStateChangedAsync -= Load;
		}
		private async Task Enter(KeyboardEventArgs e)
		{
			if (e.Code == "Enter" || e.Code == "NumpadEnter")
			{
				await ApplyPromoCode();
			}
		}

		private async Task ApplyPromoCode()
		{
			// The freight option key is captured before applying so that a change made by the cart
			// state can be detected and reported through OnFreightChanged.
			var previousFO = appState.CartState.CartHeader.FreightOptionKey;

			if(!string.IsNullOrEmpty(promoCode.PromoCodeName))
			{
				// The returned error text replaces errors. An empty name skips the call and leaves
				// any earlier errors on screen.
				errors = await appState.CartState.ApplyPromoCode(promoCode.PromoCodeName);
			}

			//If freight option is changed then show confirmation to the buyer
			if (previousFO != appState.CartState.CartHeader.FreightOptionKey)
				OnFreightChanged?.Invoke();
		}

		private async Task RemovePromoCode()
		{
			// Nothing happens unless a code with a positive key was loaded. After removal, Load
			// fetches again so the input unlocks.
			if (promoCode.PromoCodeKey > 0)
			{
				await appState.CartState.RemovePromoCode();
				await Load();
			}
		}
	}
}
