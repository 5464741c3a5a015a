/*
 * Tests the shared authorization policies and the shared extension methods directly, with no
 * server or client harness involved. The authorization tests build a DefaultAuthorizationService
 * over the policies that AddPolicies registers, then check each role against a policy through
 * AuthorizedFor. The other tests are table-driven: each InlineData row pairs one input with the
 * output expected from one extension method.
 */
using System.ComponentModel;
using System.Security.Claims;
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Authorization.Infrastructure;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using TeltaZa.Shared;
using TeltaZa.Shared.Authorization;
using TeltaZa.Shared.Enums.Orders;

namespace TeltaZa.Tests;

public class SharedRuleTests
{
    /// <summary>
    /// Ordered from most to least privileged, because the AtLeast theory expects a policy admitting
    /// n roles to admit exactly the first n entries; keep this order when adding a role.
    /// </summary>
    static readonly string[] Roles = { RoleType.Admin, RoleType.UserAdmin, RoleType.CustomerService, RoleType.Employee, RoleType.SalesRep, RoleType.Customer };

    /// <summary>
    /// PassThroughAuthorizationHandler is the only handler, so it evaluates only requirements that
    /// are their own handlers, such as role requirements.
    /// </summary>
    static IAuthorizationService AuthService()
    {
        var options = Options.Create(new AuthorizationOptions().AddPolicies());
        return new DefaultAuthorizationService(new DefaultAuthorizationPolicyProvider(options),
            new DefaultAuthorizationHandlerProvider(new IAuthorizationHandler[] { new PassThroughAuthorizationHandler() }),
            NullLogger<DefaultAuthorizationService>.Instance, new DefaultAuthorizationHandlerContextFactory(),
            new DefaultAuthorizationEvaluator(), options);
    }

    [Theory]
    [InlineData(PolicyType.IsAdmin, 1)]
    [InlineData(PolicyType.AtLeastUserAdmin, 2)]
    [InlineData(PolicyType.AtLeastCustomerService, 3)]
    [InlineData(PolicyType.AtLeastEmployee, 4)]
    [InlineData(PolicyType.AtLeastSalesRep, 5)]
    [InlineData(PolicyType.User, 6)]
    public async Task AtLeast_policies_admit_the_top_roles_only(string policy, int admitted)
    {
        var auth = AuthService();
        // Role i is expected to pass exactly when i < admitted; for example, AtLeastEmployee with
        // 4 admits Admin, UserAdmin, CustomerService and Employee, and rejects SalesRep and
        // Customer.
        for (int i = 0; i < Roles.Length; i++)
        {
            // The identity declares "role" as its role claim type, so role checks read this claim,
            // and the authentication type "test" makes the identity authenticated.
            var user = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim("role", Roles[i]) }, "test", "name", "role"));
            Assert.True(await auth.AuthorizedFor(user, policy) == i < admitted, $"{Roles[i]} on {policy}");
        }
        // An identity with no authentication type is unauthenticated, so every policy, including
        // User, must refuse it.
        Assert.False(await auth.AuthorizedFor(new ClaimsPrincipal(new ClaimsIdentity()), policy));
    }

    [Fact]
    public async Task UserOnly_admits_customers_but_not_staff()
    {
        var auth = AuthService();
        foreach (var role in Roles)
        {
            var user = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim("role", role) }, "test", "name", "role"));
            Assert.Equal(role == RoleType.Customer, await auth.AuthorizedFor(user, PolicyType.UserOnly));
        }
    }

    [Theory]
    [InlineData(TrackerStatus.OnHoldCredit, 2)]
    [InlineData(TrackerStatus.Confirmed, 3)]
    [InlineData(TrackerStatus.ReadyForPickup, 7)]
    public void Hold_sub_statuses_are_stored_as_on_hold(TrackerStatus status, int stored) =>
        Assert.Equal(stored, status.ToDatabaseInt());

    /// <summary>
    /// Only the 10-character MRK00010XX counts as basics; MRK00040XX, the 8-character MRK00037, a
    /// non-MR style and the empty string do not.
    /// </summary>
    [Theory]
    [InlineData("MRK00010XX", true)]
    [InlineData("MRK00040XX", false)]
    [InlineData("MRK00037", false)]
    [InlineData("MCK00010", false)]
    [InlineData("", false)]
    public void IsBasicsStyle_takes_MR_styles_except_two(string style, bool basics) =>
        Assert.Equal(basics, style.IsBasicsStyle());

    [Fact]
    public void ToBasicsStyles_varies_the_eighth_character() =>
        Assert.Equal(new[] { "MRK00011AB", "MRK00012AB", "MRK00013AB" }, "MRK00010AB".ToBasicsStyles());

    /// <summary>
    /// The rows treat the letter as case-sensitive: lowercase b maps to Big &amp; Tall, lowercase w
    /// to Womens, and an unlisted X falls to Unisex.
    /// </summary>
    [Theory]
    [InlineData("MCK1", "Mens")]
    [InlineData("bCK1", "Big & Tall")]
    [InlineData("LCK1", "Womens")]
    [InlineData("wCK1", "Womens")]
    [InlineData("XCK1", "Unisex")]
    public void ToGender_reads_the_first_letter(string style, string gender) => Assert.Equal(gender, style.ToGender());

    /// <summary>
    /// MZ01 expects the same brand and logo as MC01, so an unlisted second letter falls back to
    /// that brand.
    /// </summary>
    [Theory]
    [InlineData("MC01", "Harbor & Finch", "/images/logo/H&F%20Logo.jpg")]
    [InlineData("MQ01", "Brightway", "/images/logo/brightway_logo_Text.jpg")]
    [InlineData("Mb01", "HFUK", "/images/logo/HFuk.jpg")]
    [InlineData("MA01", "AURORA", "/images/logo/AURORA.jpg")]
    [InlineData("MZ01", "Harbor & Finch", "/images/logo/H&F%20Logo.jpg")]
    public void Brand_and_brand_logo_follow_the_second_letter(string style, string brand, string url)
    {
        Assert.Equal(brand, style.ToBrand());
        Assert.Equal(url, style.ToBrandUrl());
    }

    [Fact]
    public void GetQueryString_encodes_values_and_skips_nulls()
    {
        // Part order is not asserted, hence the sort. The null property is omitted, the empty one
        // gives "Empty=", and the space and ampersand become + and %26.
        var parts = new { Site = "corp", Keywords = "a b&c", Missing = (string?)null, Empty = "" }.GetQueryString().Split('&');
        Assert.Equal(new[] { "Empty=", "Keywords=a+b%26c", "Site=corp" }, parts.OrderBy(x => x));
    }

    /// <summary>
    /// Row 1010 expects an empty plant name but still the CA country.
    /// </summary>
    [Theory]
    [InlineData("0010", "Seattle, WA", "US")]
    [InlineData("0040", "Toronto, ON", "CA")]
    [InlineData("1010", "", "CA")]
    public void Plant_names_and_sales_org_countries(string code, string plant, string country)
    {
        Assert.Equal(plant, code.ToPlantName());
        Assert.Equal(country, code.ToCountry());
    }

    /// <summary>
    /// Row 0 expects "Shipped", so a number outside 1 to 7 is at least sometimes named Shipped.
    /// </summary>
    [Theory]
    [InlineData(1, "Received")]
    [InlineData(2, "On Hold")]
    [InlineData(3, "Confirmed")]
    [InlineData(4, "In Production")]
    [InlineData(5, "Partially Shipped")]
    [InlineData(6, "Shipped")]
    [InlineData(7, "Ready for Pickup")]
    [InlineData(0, "Shipped")]
    public void ToTrackerStatus_names_the_legacy_number(int tracker, string text) => Assert.Equal(text, tracker.ToTrackerStatus());

    enum Sample { [Description("With text")] Described, Plain }

    [Fact]
    public void GetDescription_prefers_the_description_attribute()
    {
        Assert.Equal("With text", Sample.Described.GetDescription());
        Assert.Equal("Plain", Sample.Plain.GetDescription());
    }

    /// <summary>
    /// Only the exact lowercase string "true" reads as true; "True" and the number 1 give false
    /// rather than an error.
    /// </summary>
    [Theory]
    [InlineData("true", true)]
    [InlineData("false", false)]
    [InlineData("\"true\"", true)]
    [InlineData("\"True\"", false)]
    [InlineData("1", false)]
    public void JsonBooleanConverter_reads_booleans_and_the_string_true(string json, bool value)
    {
        var options = new JsonSerializerOptions { Converters = { new JsonBooleanConverter() } };
        Assert.Equal(value, JsonSerializer.Deserialize<bool>(json, options));
    }
}
