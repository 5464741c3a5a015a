// Part of the stand-in backend: the core in-memory store (lookups, logins and their accounts, SAP
// accounts), seeded from Data/seed.json. One instance per host (DI singleton). Endpoints that change
// the lists lock the store while they do.
using TeltaZa.Shared.Models.Account;
using TeltaZa.Shared.Models.Menus;

namespace ApiServer.Store;

public class CoreStore
{
    public List<SalesOrganization> SalesOrgs { get; set; } = new();
    public List<CustomerGroup> CustomerGroups { get; set; } = new();
    public List<CustomerType> CustomerTypes { get; set; } = new();
    public List<MenuUserType> MenuUserTypes { get; set; } = new();
    public List<UserLogin> Logins { get; set; } = new();
    /// <summary>SAP sold-to and ship-to accounts; a ship-to names its sold-to in BaseAccount.</summary>
    public List<SAPAccount> SAPAccounts { get; set; } = new();
    /// <summary>SAP accounts blocked from order entry everywhere.</summary>
    public List<GlobalOEBlock> GlobalOEBlocks { get; set; } = new();
    /// <summary>Password resets started; each stands for the reset mail sent to the login's email.</summary>
    public List<ExtranetAccountResetPasswordRequests> PasswordResets { get; set; } = new();

    public static CoreStore Load() => SeedFile.Load<CoreStore>("seed.json");

    public UserLogin? FindLogin(string login) =>
        Logins.FirstOrDefault(l => string.Equals(l.Login, login, StringComparison.OrdinalIgnoreCase));

    public UserLogin? FindAccount(int accountId) => Logins.FirstOrDefault(l => l.AccountID == accountId);

    /// <summary>A role's menu user type (named after the role in Description); signed out is "Guest".</summary>
    public MenuUserType? MenuUserTypeOf(string? role) => MenuUserTypes.FirstOrDefault(t => t.Description == (role ?? "Guest"));

    /// <summary>The number audience lists hold for a role (its menu user type's UserType), 0 when none.</summary>
    public int AudienceTypeOf(string? role) => int.TryParse(MenuUserTypeOf(role)?.UserType, out var number) ? number : 0;

    /// <summary>The ship-tos of a sold-to.</summary>
    public IEnumerable<SAPAccount> ShipTos(string soldTo) =>
        SAPAccounts.Where(a => a.BaseAccount == soldTo && a.SAPNumber != soldTo);
}

/// <summary>A login of the sign-in stand-in and its extranet account.</summary>
public class UserLogin
{
    public int AccountID { get; set; }
    public string Login { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    /// <summary>One of TeltaZa.Shared.Authorization.RoleType.</summary>
    public string Role { get; set; } = string.Empty;
    /// <summary>The sales rep's own SAP number (rep logins only).</summary>
    public string RepSAPNumber { get; set; } = string.Empty;
    /// <summary>The customer accounts (sold-tos) the login orders for.</summary>
    public List<CustomerAccount> CustomerAccounts { get; set; } = new();
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
    public string Contact { get; set; } = string.Empty;
    public string Phone { get; set; } = string.Empty;
    public string Fax { get; set; } = string.Empty;
    public string Cell { get; set; } = string.Empty;
    public string Address1 { get; set; } = string.Empty;
    public string Address2 { get; set; } = string.Empty;
    public string Address3 { get; set; } = string.Empty;
    public string City { get; set; } = string.Empty;
    public string State { get; set; } = string.Empty;
    public string Zip { get; set; } = string.Empty;
    public string NTLogin { get; set; } = string.Empty;
    /// <summary>A deactivated login (the account editor's active flag).</summary>
    public bool Disabled { get; set; }
    /// <summary>The account's change log, oldest first.</summary>
    public List<AccountChangeLog> ChangeLog { get; set; } = new();
}
