/*
 * Edits a PermissionPreset through four multi-select lists: customer groups, customer types, sales
 * organizations and menu user types. The options come from four API endpoints, fetched one after
 * another during initialization. Each select binds to a string-array property. Its getter reads
 * the preset's list, and its setter replaces that list and then invokes OnChanged with the same
 * preset object. Nothing is rendered inside the wrapper div while Perms is null.
 */
using TeltaZa.Shared.Models.General;
using TeltaZa.Shared.Models.Menus;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Net.Http.Json;

namespace TeltaZa.Client.Pages.Manage.Shared.General
{
	public class PermsPickerComponent : ComponentBase
	{
		[Parameter, EditorRequired]
		public PermissionPreset? Perms { get; set; }

		[Parameter, EditorRequired]
		public Action<PermissionPreset> OnChanged { get; set; }

		/// <summary>
		/// HTML select values are strings but the preset stores ints. The getter formats each int,
		/// and the setter parses each string back, so {"3","12"} becomes [3, 12]. A value that is
		/// not an integer makes int.Parse throw before OnChanged runs.
		/// </summary>
		private string[] selectedCustomerGroups
		{
			get => Perms.customerGroups.Select(x => x.ToString()).ToArray();
			set
			{
				Perms.customerGroups = value.Select(x => int.Parse(x)).ToList();
				OnChanged?.Invoke(Perms);
			}
		}

		private string[] selectedCustomerTypes
		{
			get => Perms.customerTypes.Select(x => x.ToString()).ToArray();
			set
			{
				Perms.customerTypes = value.Select(x => int.Parse(x)).ToList();
				OnChanged?.Invoke(Perms);
			}
		}

		/// <summary>
		/// Sales organizations are already strings, so the selected values are copied into a new
		/// list without parsing.
		/// </summary>
		private string[] selectedSalesOranizations
		{
			get => Perms.salesOrganizations.ToArray();
			set
			{
				Perms.salesOrganizations = new List<string>(value);
				OnChanged?.Invoke(Perms);
			}
		}

		/// <summary>
		/// Same int-to-string round trip as the customer groups. Here the option values come from
		/// MenuUserType.UserType.
		/// </summary>
		private string[] selectedMenuUserTypes
		{
			get => Perms.menuUserTypes.Select(x => x.ToString()).ToArray();
			set
			{
				Perms.menuUserTypes = value.Select(x => int.Parse(x)).ToList();
				OnChanged?.Invoke(Perms);
			}
		}

		[Inject]
		private HttpClient? httpClient { get; set; }
		
		

		/// <summary>
		/// The lists start empty rather than null, so a render before the requests finish shows
		/// empty selects.
		/// </summary>
		private List<SalesOrganization> salesOrganizations { get; set; } = new();
		private List<CustomerGroup> customerGroups { get; set; } = new();
		private List<CustomerType> customerTypes { get; set; } = new();
		private List<MenuUserType> userTypes { get; set; } = new();
		/// <summary>
		/// Each request is awaited before the next one starts, so all four lists are filled only
		/// after the last response arrives. The null checks in BuildRenderTree cover a response
		/// body that deserializes to null.
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			salesOrganizations = await httpClient.GetFromJsonAsync<List<SalesOrganization>>("/api/SalesOrg");
			customerGroups = await httpClient.GetFromJsonAsync<List<CustomerGroup>>("/api/CustGrp");
			customerTypes = await httpClient.GetFromJsonAsync<List<CustomerType>>("/api/CustType");
			userTypes = await httpClient.GetFromJsonAsync<List<MenuUserType>>("/api/MenuUserTypes");
			StateHasChanged();
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "row permissions-box-wrapper");
			if (Perms != null)
			{
				builder.OpenElement(2, "div");
				builder.AddAttribute(3, "class", "permissions-box");
				builder.AddMarkupContent(4, "<label class=\"form-label\">Customer Groups</label>");
				if (customerGroups != null)
				{
					builder.OpenElement(5, "select");
					builder.AddAttribute(6, "class", "form-control");
					builder.AddAttribute(7, "multiple");
					// The select's value is built from the getter, so the highlighted options
					// reflect the preset's current contents on every render.
					builder.AddAttribute(8, "value", BindConverter.FormatValue(selectedCustomerGroups));
					// The binder writes the chosen values through the property setter, which
					// updates Perms and calls OnChanged.
					builder.AddAttribute(9, "onchange", EventCallback.Factory.CreateBinder<string[]>(this, value => selectedCustomerGroups = value, selectedCustomerGroups));
					// Marks "value" as the attribute the browser changes, so the renderer keeps
					// the DOM selection and the render tree in step after user edits.
					builder.SetUpdatesAttributeName("value");
					foreach (var group in customerGroups)
					{
						builder.OpenElement(10, "option");
						builder.AddAttribute(11, "value", group.CustomerGrp);
						// Each option reads "( code ) description". For example, code A1 with
						// description Retail renders as "( A1 ) Retail".
						builder.AddContent(12, "( ");
						builder.AddContent(13, group.CustomerGrp);
						builder.AddContent(14, " ) ");
						builder.AddContent(15, group.Description);
						builder.CloseElement();
					}
					builder.CloseElement();
				}
				builder.CloseElement();
				// Only whitespace markup between the boxes; it does not affect binding.
				builder.AddMarkupContent(16, "\r\n\t\t");

				// Each box uses its own block of sequence numbers (0–16, 20–34, 40–54, 60–70).
				// This keeps the numbers fixed per source position, which the renderer needs to
				// diff correctly.
				builder.OpenElement(20, "div");
				builder.AddAttribute(21, "class", "permissions-box");
				builder.AddMarkupContent(22, "<label class=\"form-label\">Customer Types</label>");
				if (customerTypes != null)
				{
					builder.OpenElement(23, "select");
					builder.AddAttribute(24, "class", "form-control");
					builder.AddAttribute(25, "multiple");
					builder.AddAttribute(26, "value", BindConverter.FormatValue(selectedCustomerTypes));
					builder.AddAttribute(27, "onchange", EventCallback.Factory.CreateBinder<string[]>(this, value => selectedCustomerTypes = value, selectedCustomerTypes));
					builder.SetUpdatesAttributeName("value");
					foreach (var type in customerTypes)
					{
						builder.OpenElement(28, "option");
						builder.AddAttribute(29, "value", type.CustType);
						builder.AddContent(30, "( ");
						builder.AddContent(31, type.CustType);
						builder.AddContent(32, " ) ");
						builder.AddContent(33, type.Description);
						builder.CloseElement();
					}
					builder.CloseElement();
				}
				builder.CloseElement();
				builder.AddMarkupContent(34, "\r\n\t\t");

				builder.OpenElement(40, "div");
				builder.AddAttribute(41, "class", "permissions-box");
				builder.AddMarkupContent(42, "<label class=\"form-label\">Sales Orgs</label>");
				if (salesOrganizations != null)
				{
					builder.OpenElement(43, "select");
					builder.AddAttribute(44, "class", "form-control");
					builder.AddAttribute(45, "multiple");
					builder.AddAttribute(46, "value", BindConverter.FormatValue(selectedSalesOranizations));
					// Same binding pattern as the other selects, but the setter stores the strings
					// directly.
					builder.AddAttribute(47, "onchange", EventCallback.Factory.CreateBinder<string[]>(this, value => selectedSalesOranizations = value, selectedSalesOranizations));
					builder.SetUpdatesAttributeName("value");
					foreach (var org in salesOrganizations)
					{
						builder.OpenElement(48, "option");
						builder.AddAttribute(49, "value", org.SalesOrg);
						builder.AddContent(50, "( ");
						builder.AddContent(51, org.SalesOrg);
						builder.AddContent(52, " ) ");
						builder.AddContent(53, org.Description);
						builder.CloseElement();
					}
					builder.CloseElement();
				}
				builder.CloseElement();
				builder.AddMarkupContent(54, "\r\n\t\t");

				builder.OpenElement(60, "div");
				builder.AddAttribute(61, "class", "permissions-box");
				builder.AddMarkupContent(62, "<label class=\"form-label\">User Type</label>");
				if (userTypes != null)
				{
					builder.OpenElement(63, "select");
					builder.AddAttribute(64, "class", "form-control");
					builder.AddAttribute(65, "multiple");
					builder.AddAttribute(66, "value", BindConverter.FormatValue(selectedMenuUserTypes));
					builder.AddAttribute(67, "onchange", EventCallback.Factory.CreateBinder<string[]>(this, value => selectedMenuUserTypes = value, selectedMenuUserTypes));
					builder.SetUpdatesAttributeName("value");
					foreach (var userType in userTypes)
					{
						builder.OpenElement(68, "option");
						// Unlike the other three lists, user type options show only the
						// description, without the code in parentheses.
						builder.AddAttribute(69, "value", userType.UserType);
						builder.AddContent(70, userType.Description);
						builder.CloseElement();
					}
					builder.CloseElement();
				}
				builder.CloseElement();
			}
			// Closes the outer wrapper div, which is rendered even when Perms is null.
			builder.CloseElement();
		}
	}
}
