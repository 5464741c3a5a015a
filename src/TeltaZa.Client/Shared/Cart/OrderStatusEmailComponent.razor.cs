/*
 * Lets a signed-in user pick extra addresses to receive order status emails for the cart. After
 * the first render it reads the account email from the "email" claim. It then splits the cart
 * header's semicolon-separated list, dropping the account address and empty entries. A new address
 * is typed twice, and every keystroke re-checks it by parsing with MailAddress; Save is enabled
 * only when both entries parse and match exactly. Adding or deleting an address rebuilds the
 * header string with the account email first and asks the cart state to update it.
 */
namespace TeltaZa.Client.Shared.Cart
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Net.Http;
	using System.Net.Http.Json;
	using System.Security.Claims;
	using System.Threading.Tasks;
	using Microsoft.AspNetCore.Components;
	using Microsoft.AspNetCore.Components.Authorization;
	using Microsoft.AspNetCore.Components.Rendering;
	using Microsoft.AspNetCore.Components.Web;
	using Code;

	public class OrderStatusEmailComponent : ComponentBase
	{
		private const string CssScope = "b-niy6h3c1v3";

		[Inject]
		private AuthenticationStateProvider _authStateProvider { get; set; }

		[Inject]
		AppState _appState { get; set; }
		
		public string AccountEmail = string.Empty;
		/// <summary>
		/// Holds only the extra addresses; AccountEmail is kept apart and prefixed again on every
		/// save.
		/// </summary>
		public List<string> OCEmails = new List<string>();
		public string EditEmail = string.Empty;
		public string ConfirmEmail = string.Empty;
		public bool isEditing;
		public bool isEditEmailValid;
		public bool isConfrimEmailValid;

		public bool isReadyToAdd
		{
			get
			{
				return isEditEmailValid && isConfrimEmailValid && EditEmail == ConfirmEmail;
			}
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "form-group");
			builder.AddAttribute(2, CssScope);
			builder.AddMarkupContent(3, "<label b-niy6h3c1v3>Email Order Status to</label>");
			builder.OpenElement(4, "input");
			builder.AddAttribute(5, "type", "email");
			builder.AddAttribute(6, "value", AccountEmail);
			builder.AddAttribute(7, "class", "form-control");
			builder.AddAttribute(8, "title", "orderstatus@store.example will send Order Confirmation including pricing, status updates, tracking information, and invoice on this order.");
			builder.AddAttribute(9, "readonly");
			builder.AddAttribute(10, CssScope);
			builder.CloseElement();
			builder.OpenElement(11, "button");
			builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowAddEmail));
			builder.AddAttribute(13, "class", "btn btn-outline-secondary my-2 w-100");
			builder.AddAttribute(14, CssScope);
			builder.AddMarkupContent(15, "<span class=\"bi bi-plus d-inline\" b-niy6h3c1v3></span> Add Another Email");
			builder.CloseElement();
			builder.CloseElement();

			// This panel appears only after ShowAddEmail sets isEditing. Cancel hides it but keeps
			// the typed text and the flags, so reopening shows the earlier values.
			if (isEditing)
			{
				builder.OpenElement(16, "div");
				builder.AddAttribute(17, "class", "form-group has-feedback");
				builder.AddAttribute(18, CssScope);
				builder.AddMarkupContent(19, "<label b-niy6h3c1v3>Email Addreess</label>");
				builder.OpenElement(20, "input");
				builder.AddAttribute(21, "type", "email");
				// The flags and the field values are set on every keystroke through oninput, so
				// isReadyToAdd compares the latest input values against the flags from that same
				// input.
				builder.AddAttribute(22, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, ValidateEditEmail));
				builder.AddAttribute(23, "class", "form-control");
				builder.AddAttribute(24, "value", BindConverter.FormatValue(EditEmail));
				// The binder writes the same value again on blur that oninput has already stored.
				builder.AddAttribute(25, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => EditEmail = value, EditEmail));
				builder.SetUpdatesAttributeName("value");
				builder.AddAttribute(26, CssScope);
				builder.CloseElement();
				builder.OpenElement(27, "span");
				builder.AddAttribute(28, "class", "bi bi-check form-control-feedback text-success  " + (isEditEmailValid ? "" : "d-none"));
				builder.AddAttribute(29, CssScope);
				builder.CloseElement();
				builder.CloseElement();

				builder.OpenElement(30, "div");
				builder.AddAttribute(31, "class", "form-group has-feedback");
				builder.AddAttribute(32, CssScope);
				builder.AddMarkupContent(33, "<label b-niy6h3c1v3>Veryify Email</label>");
				builder.OpenElement(34, "input");
				builder.AddAttribute(35, "type", "email");
				builder.AddAttribute(36, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, ValidateConfirmEmail));
				builder.AddAttribute(37, "class", "form-control");
				builder.AddAttribute(38, "value", BindConverter.FormatValue(ConfirmEmail));
				builder.AddAttribute(39, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => ConfirmEmail = value, ConfirmEmail));
				builder.SetUpdatesAttributeName("value");
				builder.AddAttribute(40, CssScope);
				builder.CloseElement();
				builder.OpenElement(41, "span");
				builder.AddAttribute(42, "class", "bi bi-check form-control-feedback text-success " + (isConfrimEmailValid ? "" : "d-none"));
				builder.AddAttribute(43, CssScope);
				builder.CloseElement();
				builder.CloseElement();

				builder.OpenElement(44, "div");
				builder.AddAttribute(45, "class", "d-flex flex-row justify-content-between");
				builder.AddAttribute(46, CssScope);
				builder.OpenElement(47, "button");
				builder.AddAttribute(48, "class", "btn btn-outline-secondary w-25");
				builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { isEditing = false; }));
				builder.AddAttribute(50, CssScope);
				builder.AddContent(51, "Cancel");
				builder.CloseElement();
				builder.OpenElement(52, "button");
				builder.AddAttribute(53, "class", "btn btn-success w-25");
				// Recomputed on each render, so the button's disabled state follows the latest
				// input.
				builder.AddAttribute(54, "disabled", !isReadyToAdd);
				builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddEmail));
				builder.AddAttribute(56, CssScope);
				builder.AddContent(57, "Save");
				builder.CloseElement();
				builder.CloseElement();
			}

			if (OCEmails != null)
			{
				for (int i = 0; i < OCEmails.Count; i++)
				{
					// Copying i gives each click handler its own index. Capturing the loop
					// variable would make every handler see the final count.
					int mailIndex = i;
					builder.OpenElement(58, "div");
					builder.AddAttribute(59, "class", "form-group has-feedback");
					builder.AddAttribute(60, CssScope);
					builder.OpenElement(61, "input");
					// Clicking the read-only input itself removes the address.
					builder.AddAttribute(62, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteEmail(mailIndex)));
					builder.AddAttribute(63, "type", "email");
					builder.AddAttribute(64, "value", OCEmails[mailIndex]);
					builder.AddAttribute(65, "class", "form-control input-button");
					builder.AddAttribute(66, "title", "Remove " + OCEmails[mailIndex]);
					builder.AddAttribute(67, "readonly");
					builder.AddAttribute(68, CssScope);
					builder.CloseElement();
					builder.AddMarkupContent(69, "<span class=\"bi bi-x input-control-feedback text-success\" b-niy6h3c1v3></span>");
					builder.CloseElement();
				}
			}
		}

		/// <summary>
		/// The index is the position at render time. The entry is removed and the header is
		/// rewritten before the re-render.
		/// </summary>
		public async Task DeleteEmail(int emailIndex)
		{
			this.OCEmails.RemoveAt(emailIndex);
			await SaveEmail();
			this.StateHasChanged();
		}

		public async Task ValidateEditEmail(ChangeEventArgs args)
		{
			// The raw value is stored before validation, so the field keeps invalid input too.
			this.EditEmail = (string)args.Value;
			if (String.IsNullOrEmpty((string)args.Value))
			{
				this.isEditEmailValid = false;
				return;
			}
			try
			{
				// Only whether the constructor throws FormatException matters; the parsed object
				// is not used.
				var addr = new System.Net.Mail.MailAddress((string)args.Value);
				this.isEditEmailValid = true;
			}
			catch (FormatException)
			{
				this.isEditEmailValid = false;
			}
		}

		public async Task ValidateConfirmEmail(ChangeEventArgs args)
		{
			this.ConfirmEmail = (string)args.Value;
			if (String.IsNullOrEmpty((string)args.Value))
			{
				this.isConfrimEmailValid = false;
				return;
			}
			try
			{
				var addr = new System.Net.Mail.MailAddress((string)args.Value);
				this.isConfrimEmailValid = true;
			}
			catch (FormatException)
			{
				this.isConfrimEmailValid = false;
			}
		}

		public async Task AddEmail()
		{
			// Duplicates are not checked, so an address already in the list gets appended again.
			// On the next load, Except collapses such duplicates.
			this.OCEmails.Add(EditEmail);
			await SaveEmail();
			this.isEditing = false;
			this.EditEmail = string.Empty;
			this.ConfirmEmail = string.Empty;
		}

		public async Task SaveEmail()
		{
			this._appState.CartState.CartHeader.ConfirmationEmails = AccountEmail + ";" + String.Join(';', this.OCEmails.ToArray());
			this._appState.CartState.UpdateCartHeader();
		}

		public async Task ShowAddEmail()
		{
			this.isEditing = true;
		}

		protected override async Task OnInitializedAsync()
		{
			
		}

		protected override async Task OnAfterRenderAsync(bool firstRender)
		{
			// The claim lookup runs only after the first render, so that render shows an empty
			// account field and no extras until StateHasChanged triggers another render.
			if (firstRender)
			{
				var state = await _authStateProvider.GetAuthenticationStateAsync();
				if (state.User.Identity.IsAuthenticated)
				{
					// A missing "email" claim leaves AccountEmail empty.
					this.AccountEmail = state.User.Claims.FirstOrDefault(x => x.Type == "email")?.Value ?? string.Empty;
				}
				// Except also removes repeated entries, and a missing header is treated as an
				// empty list.
				var emails = (_appState.CartState.CartHeader?.ConfirmationEmails ?? "").Split(';').ToList().Except(new List<string>() { this.AccountEmail }).ToList();
				this.OCEmails = emails.Where(x => !String.IsNullOrEmpty(x)).ToList();
				StateHasChanged();
			}
		}
	}
}
