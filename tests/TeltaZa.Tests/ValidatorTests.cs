/*
 * Checks the shared model validators from FluentValidation by feeding them hand-built objects and
 * comparing either the names of the failing properties or the overall IsValid flag. Failing
 * reduces a result to distinct, sorted property names, so a property that breaks several rules
 * appears once, and the expected arrays are written in alphabetical order.
 */
using FluentValidation;
using TeltaZa.Shared.Models.Addresses;
using TeltaZa.Shared.Models.Logos;
using TeltaZa.Shared.Models.Menus;
using TeltaZa.Shared.Models.Orders;

namespace TeltaZa.Tests;

public class ValidatorTests
{
    static string[] Failing<T>(IValidator<T> validator, T item) =>
        validator.Validate(item).Errors.Select(e => e.PropertyName).Distinct().OrderBy(x => x).ToArray();

    [Fact]
    public void Menu_code_tables_require_code_and_description()
    {
        // A Description made only of whitespace fails just as a missing one does.
        Assert.Equal(new[] { "CustomerGrp", "Description" }, Failing(new CustomerGroupValidator(), new CustomerGroup { Description = " " }));
        Assert.Equal(new[] { "CustType", "Description" }, Failing(new CustomerTypeValidator(), new CustomerType()));
        Assert.Equal(new[] { "Description", "SalesOrg" }, Failing(new SalesOrgValidator(), new SalesOrganization { SalesOrg = "" }));
        Assert.Empty(Failing(new SalesOrgValidator(), new SalesOrganization { SalesOrg = "0010", Description = "US" }));
        Assert.Equal(new[] { "Description", "UserType" }, Failing(new MenuUserTypeValidator(), new MenuUserType()));
        // UserType still fails with the non-empty value Rep while Description passes, so that rule
        // needs more than a value being present.
        Assert.Equal(new[] { "UserType" }, Failing(new MenuUserTypeValidator(), new MenuUserType { UserType = "Rep", Description = "Sales rep" }));
    }

    /// <summary>
    /// Deactivation must be strictly later than activation: equal dates fail, and a missing
    /// deactivation date is accepted.
    /// </summary>
    [Theory]
    [InlineData("2024-01-01", "2024-02-01", true)]
    [InlineData("2024-02-01", "2024-01-01", false)]
    [InlineData("2024-01-01", "2024-01-01", false)]
    [InlineData("2024-01-01", null, true)]
    public void Menu_node_deactivates_after_it_activates(string? activate, string? deactivate, bool valid)
    {
        // A null test value leaves the matching date null, which is how the open-ended case is
        // built.
        var node = new MenuNode
        {
            ActivateDate = activate is null ? null : DateTime.Parse(activate),
            DeactivateDate = deactivate is null ? null : DateTime.Parse(deactivate)
        };
        Assert.Equal(valid, new MenuNodeValidator().Validate(node).IsValid);
    }

    [Fact]
    public void Logo_link_needs_number_placement_and_color_instruction()
    {
        // All three fields fail together, and a null ColorInstruction counts as missing.
        Assert.Equal(new[] { "ColorInstruction", "Placement", "RequestedLogoNumber" },
            Failing(new LogoLinkFormValidator(), new LogoLinkForm { RequestedLogoNumber = "", Placement = "", ColorInstruction = null }));
        Assert.Empty(Failing(new LogoLinkFormValidator(),
            new LogoLinkForm { RequestedLogoNumber = "LPL0182E", Placement = "OLP", ColorInstruction = LogoColorInstruction.CustomerSpecific }));
    }

    [Fact]
    public void Order_reason_needs_number_and_description()
    {
        Assert.Equal(new[] { "Description", "OrderReasonNumber" }, Failing(new OrderReasonValidator(), new OrderReason()));
        Assert.Empty(Failing(new OrderReasonValidator(), new OrderReason { OrderReasonNumber = "Z1", Description = "Samples" }));
    }

    /// <summary>
    /// Traced by case: FEDEX accepts 123456789 but not 12345678A; UPS needs six characters and a
    /// five-digit zip, rejecting an empty zip or ZIP+4; PUR accepts 1234567 with a lowercase spaced
    /// postal code but rejects 123456A and a code starting with D. Lowercase ups passes with any
    /// number and no zip, while an empty shipper or empty number fails.
    /// </summary>
    [Theory]
    [InlineData("FEDEX", "123456789", "", "US", true)]
    [InlineData("FDX", "12345678", "", "US", false)]
    [InlineData("FEDEX", "12345678A", "", "US", false)]
    [InlineData("UPS", "A1B2C3", "98101", "US", true)]
    [InlineData("UPS", "A1B2C", "98101", "US", false)]
    [InlineData("UPS", "A1B2C3", "", "US", false)]
    [InlineData("UPS", "A1B2C3", "98101-1234", "US", false)]
    [InlineData("PUR", "1234567", "k1a 0b1", "CA", true)]
    [InlineData("PUR", "123456A", "K1A0B1", "CA", false)]
    [InlineData("PUR", "1234567", "D1A 0B1", "CA", false)]
    [InlineData("ups", "anything", "", "US", true)]
    [InlineData("", "123456789", "", "US", false)]
    [InlineData("UPS", "", "98101", "US", false)]
    public void Ship_account_number_and_zip_follow_the_carrier(string shipper, string number, string zip, string country, bool valid)
    {
        var acct = new ShipAcct { Shipper = shipper, AccountNumber = number, Zip = zip, Country = country };
        Assert.Equal(valid, new ShipAcctValidator().Validate(acct).IsValid);
    }
}
