// Stand-in backend, accounts: the logins of CoreStore as the account editor, the admin account
// search and the rep's customer-login search read and save them (account/…), SAP cart validation
// and the password-reset start (the reset mail is recorded in CoreStore.PasswordResets). Every
// change appends to the account's change log.
using ApiServer.Store;
using TeltaZa.Shared;
using TeltaZa.Shared.Authorization;
using TeltaZa.Shared.Enums.Account;
using TeltaZa.Shared.Models.Account;

namespace ApiServer.Endpoints;

public static class AccountEndpoints
{
    /// <summary>The account types; the type id is the UserType number, the name is the role.</summary>
    private static readonly List<ExtranetAccountType> Types = new()
    {
        new() { AccountTypeID = (int)UserType.Administrator, AccountType = RoleType.Admin },
        new() { AccountTypeID = (int)UserType.SalesRepresentative, AccountType = RoleType.SalesRep },
        new() { AccountTypeID = (int)UserType.Customer, AccountType = RoleType.Customer },
    };

    public static void Map(WebApplication app)
    {
        app.MapGet("/account/types", () => Types);

        app.MapGet("/account/search", (HttpContext context, CoreStore core, string? login, string? accountName, string? email,
            string? sapNumber, string? accountID, string? userType, LoginState? loginState) =>
        {
            if (!IsStaff(context.CurrentUser())) return Results.StatusCode(403);
            var found = core.Logins.Where(l =>
                Has(l.Login, login) && Has(l.Name, accountName) && Has(l.Email, email)
                && (string.IsNullOrEmpty(sapNumber) || l.CustomerAccounts.Any(a => a.SAPCustomerNumber.TrimStart('0').Contains(sapNumber.TrimStart('0'))))
                && (string.IsNullOrEmpty(accountID) || l.AccountID.ToString() == accountID)
                && (string.IsNullOrEmpty(userType) || TypeId(l.Role).ToString() == userType)
                && (loginState == LoginState.All || l.Disabled == (loginState == LoginState.Inactive)));
            return Results.Ok(found.Select(l => new AccountSearchResult { ID = l.AccountID, Login = l.Login, Name = l.Name, Contact = l.Contact, Type = l.Role, Disabled = l.Disabled }).ToList());
        });

        app.MapGet("/account/login/exists", (string? login, CoreStore core) => LoginTaken(core, login, 0));
        app.MapGet("/account/email/exists", (string? email, CoreStore core) => EmailTaken(core, email, 0));

        app.MapGet("/account/{id:int}", (int id, HttpContext context, CoreStore core) =>
            Allowed(context, core, id, out var login) ?? Results.Ok(Detail(core, login!)));

        app.MapGet("/account/{id:int}/logs", (int id, HttpContext context, CoreStore core) =>
            Allowed(context, core, id, out var login) ?? Results.Ok(login!.ChangeLog.AsEnumerable().Reverse().ToList()));

        app.MapPost("/account", (AccountDetailUploadForm form, HttpContext context, CoreStore core) =>
        {
            var caller = context.CurrentUser();
            if (!IsRepLevel(caller)) return Results.StatusCode(403);
            lock (core)
            {
                if (Refusal(core, caller!, form, 0) is { } refused) return refused;
                var login = new UserLogin { AccountID = core.Logins.Max(l => l.AccountID) + 1, Role = RoleType.Customer };
                Apply(core, caller!, login, form);
                core.Logins.Add(login);
                Log(core, login, caller!, AccountLogAction.Create);
                return Results.Ok(login.AccountID);
            }
        });

        app.MapPut("/account", (AccountDetailUploadForm form, HttpContext context, CoreStore core) =>
        {
            lock (core)
            {
                if (Allowed(context, core, form.ID, out var login) is { } denied) return denied;
                var caller = context.CurrentUser()!;
                if (Refusal(core, caller, form, form.ID) is { } refused) return refused;
                Apply(core, caller, login!, form);
                Log(core, login!, caller, AccountLogAction.Update);
                return Results.NoContent();
            }
        });

        app.MapPatch("/account/{id:int}/status", (int id, bool disabled, HttpContext context, CoreStore core) =>
        {
            lock (core)
            {
                if (Allowed(context, core, id, out var login) is { } denied) return denied;
                if (!IsRepLevel(context.CurrentUser())) return Results.StatusCode(403);
                login!.Disabled = disabled;
                Log(core, login, context.CurrentUser()!, disabled ? AccountLogAction.Deactivate : AccountLogAction.Activate);
                return Results.NoContent();
            }
        });

        app.MapDelete("/account/{id:int}/cart", (int id, HttpContext context, CoreStore core, CartStore carts) =>
        {
            if (!IsStaff(context.CurrentUser())) return Results.StatusCode(403);
            if (core.FindAccount(id) is null) return Results.NotFound();
            lock (carts)
                foreach (var cart in carts.Carts.Where(c => c.AccountId == id && c.Header.CartStatus == CartStore.OpenStatus))
                    cart.Displays.Clear();
            return Results.NoContent();
        });

        app.MapPost("/account/{id:int}/ResetPassword", (int id, HttpContext context, CoreStore core, ILogger<CoreStore> log) =>
        {
            lock (core)
            {
                if (Allowed(context, core, id, out var login) is { } denied) return denied;
                // This stub sends no mail: EmailSent is true just when the login has an email
                // address, and that address is only written to the log.
                var emailSent = !string.IsNullOrEmpty(login!.Email);
                core.PasswordResets.Add(new ExtranetAccountResetPasswordRequests { Id = Guid.NewGuid(), AccountID = id, ResetRequestDateTime = DateTime.Now });
                log.LogInformation("Password reset mail for login {Login} to {Email}", login.Login, login.Email);
                return Results.Ok(new SetPasswordResetResult { TokenSet = true, EmailSent = emailSent });
            }
        });

        app.MapGet("/account/search/sap", (HttpContext context, CoreStore core, string? sapAccountNumber, string? sapAccountName, int? rowsPerPage, int? pageNumber) =>
        {
            var caller = context.CurrentUser();
            if (!IsRepLevel(caller)) return Results.StatusCode(403);
            var numbers = (sapAccountNumber ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(n => n.TrimStart('0')).ToList();
            var accounts = core.SAPAccounts.Where(a => MayAttach(core, caller, a.SAPNumber)
                && (numbers.Count == 0 || numbers.Any(n => a.SAPNumber.TrimStart('0').Contains(n))) && Has(a.AccountName, sapAccountName)).ToList();
            int rows = rowsPerPage is > 0 ? rowsPerPage.Value : 50, page = pageNumber is > 0 ? pageNumber.Value : 1;
            return Results.Ok(new SAPAccountSearchResultsPaginated
            {
                PageNumber = page, RowsPerPage = rows, NumberOfResults = accounts.Count,
                Data = accounts.Skip((page - 1) * rows).Take(rows).Select(a => new SAPAccountSearchResult
                {
                    SAPNumber = a.SAPNumber, Name = a.AccountName,
                    ChildAccounts = core.Logins.Where(l => l.Role == RoleType.Customer && l.CustomerAccounts.Any(c => c.SAPCustomerNumber == a.SAPNumber))
                        .Select(l => new SAPChildAccount { ID = l.AccountID, FullName = $"{l.FirstName} {l.LastName}".Trim(), Login = l.Login, Disabled = l.Disabled }).ToList(),
                }).ToList(),
            });
        });

        app.MapGet("/api/SAPAccount/CartValidation", (string? sapAccounts, CoreStore core) =>
            (sapAccounts ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(n =>
            {
                var soldTo = core.SAPAccounts.FirstOrDefault(a => a.SAPNumber == n)?.BaseAccount ?? n;
                var master = core.Logins.SelectMany(l => l.CustomerAccounts).FirstOrDefault(a => a.SAPCustomerNumber == soldTo);
                return new SAPCartValidation
                {
                    SAPCustomerNumber = n,
                    InSAPCustomerMaster = core.SAPAccounts.Any(a => a.SAPNumber == n),
                    HasCustomerType = master != null && core.CustomerTypes.Any(t => t.CustType == master.CustomerType.ToString() && t.Description != "Guest"),
                    HasPricing = master != null && core.SalesOrgs.Any(o => o.SalesOrg == master.SalesOrg),
                    InGlobalBlockList = core.GlobalOEBlocks.Any(b => b.SAPAccountNumber == n),
                };
            }).ToList());
    }

    /// <summary>Administrators, user administrators and customer service.</summary>
    internal static bool IsStaff(UserLogin? user) => user?.Role is RoleType.Admin or RoleType.UserAdmin or RoleType.CustomerService;

    /// <summary>Sales representatives and above.</summary>
    internal static bool IsRepLevel(UserLogin? user) => IsStaff(user) || user?.Role is RoleType.Employee or RoleType.SalesRep;

    /// <summary>Staff may attach any SAP account, a rep those on its access list, a customer none.</summary>
    internal static bool MayAttach(CoreStore core, UserLogin? caller, string sapNumber) => IsStaff(caller)
        || IsRepLevel(caller) && core.SAPAccounts.Any(a => a.SAPNumber == sapNumber && a.AccessListKey == caller!.RepSAPNumber && a.AccessListKey != "");

    /// <summary>Null when the caller may see and change the account (its own, staff, or a rep's
    /// customer login on the rep's SAP accounts), else the refusal; the login found goes out.</summary>
    private static IResult? Allowed(HttpContext context, CoreStore core, int id, out UserLogin? login)
    {
        var caller = context.CurrentUser();
        login = core.FindAccount(id);
        if (caller is null) return Results.Unauthorized();
        if (login is null) return Results.NotFound();
        var target = login;
        return caller.AccountID == id || IsStaff(caller)
            || target.Role == RoleType.Customer && target.CustomerAccounts.Any(a => MayAttach(core, caller, a.SAPCustomerNumber))
            ? null : Results.StatusCode(403);
    }

    /// <summary>A taken login (or, unless staff ask, a taken email) refuses the save with a message.</summary>
    private static IResult? Refusal(CoreStore core, UserLogin caller, AccountDetailUploadForm form, int id) =>
        LoginTaken(core, form.Login, id) ? Results.Conflict("Login is already taken. Please provide a different login.")
        : !IsStaff(caller) && EmailTaken(core, form.Email, id) ? Results.Conflict("Email is already taken. Please provide a different email address.")
        : null;

    private static bool LoginTaken(CoreStore core, string? login, int id) =>
        core.Logins.Any(l => l.AccountID != id && string.Equals(l.Login, login?.Trim(), StringComparison.OrdinalIgnoreCase));

    private static bool EmailTaken(CoreStore core, string? email, int id) =>
        core.Logins.Any(l => l.AccountID != id && string.Equals(l.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

    private static bool Has(string value, string? part) => string.IsNullOrEmpty(part) || value.Contains(part, StringComparison.OrdinalIgnoreCase);

    private static int TypeId(string role) => Types.FirstOrDefault(t => t.AccountType == role)?.AccountTypeID ?? 0;

    private static AccountDetail Detail(CoreStore core, UserLogin l) => new()
    {
        ID = l.AccountID, Login = l.Login, Name = l.Name, Contact = l.Contact, Email = l.Email, Phone = l.Phone, Fax = l.Fax, Cell = l.Cell,
        TypeID = TypeId(l.Role), Type = l.Role, NTLogin = l.NTLogin, Address1 = l.Address1, Address2 = l.Address2, Address3 = l.Address3,
        City = l.City, State = l.State, Zip = l.Zip, FirstName = l.FirstName, LastName = l.LastName, Disabled = l.Disabled,
        SAPAccounts = l.CustomerAccounts.Select((a, i) => new ExtranetSAPAccountNumber
        {
            SAPAccountNumRecID = i + 1, AccountID = l.AccountID, SAPAccountNumber = a.SAPCustomerNumber, OrderEntry = a.AllowOrder,
            SAPAccountType = core.SAPAccounts.FirstOrDefault(s => s.SAPNumber == a.SAPCustomerNumber) is { } s ? (s.BaseAccount == s.SAPNumber ? "Sold-To" : "Ship-To") : null,
        }).ToList(),
    };

    /// <summary>Saves the form on the login. Customers keep their active flag and may not add SAP
    /// accounts; only staff change the account type.</summary>
    private static void Apply(CoreStore core, UserLogin caller, UserLogin l, AccountDetailUploadForm f)
    {
        (l.Login, l.Name, l.Contact, l.Email, l.Phone, l.Fax, l.Cell) = (f.Login.Trim(), f.Name, f.Contact, f.Email.Trim(), f.Phone, f.Fax, f.Cell);
        (l.Address1, l.Address2, l.Address3, l.City, l.State, l.Zip) = (f.Address1, f.Address2, f.Address3, f.City, f.State, f.Zip);
        (l.FirstName, l.LastName, l.NTLogin) = (f.FirstName, f.LastName, f.NTLogin);
        if (IsRepLevel(caller)) l.Disabled = f.Disabled;
        if (IsStaff(caller)) l.Role = Types.FirstOrDefault(t => t.AccountTypeID == f.TypeID)?.AccountType ?? l.Role;
        l.CustomerAccounts = f.SAPAccounts
            .Where(s => l.CustomerAccounts.Any(a => a.SAPCustomerNumber == s.SAPAccountNumber) || MayAttach(core, caller, s.SAPAccountNumber))
            .DistinctBy(s => s.SAPAccountNumber).Select(s =>
            {
                // An account's customer-master values come from any login already holding it.
                var known = core.Logins.SelectMany(x => x.CustomerAccounts).FirstOrDefault(a => a.SAPCustomerNumber == s.SAPAccountNumber);
                var sap = core.SAPAccounts.FirstOrDefault(a => a.SAPNumber == s.SAPAccountNumber);
                var account = new CustomerAccount { SAPCustomerNumber = s.SAPAccountNumber, CompanyName = known?.CompanyName ?? sap?.AccountName ?? "", Name = l.Name, AllowOrder = s.OrderEntry ?? false };
                if (known != null)
                    (account.SalesOrg, account.CustomerGroup, account.CustomerType, account.Site, account.SiteId, account.Channel, account.WMTSiteId) =
                        (known.SalesOrg, known.CustomerGroup, known.CustomerType, known.Site, known.SiteId, known.Channel, known.WMTSiteId);
                return account;
            }).ToList();
    }

    private static void Log(CoreStore core, UserLogin l, UserLogin actor, AccountLogAction action) => l.ChangeLog.Add(new AccountChangeLog
    {
        Id = core.Logins.Sum(x => x.ChangeLog.Count) + 1, Action = action.GetDescription(), AccountID = l.AccountID,
        SAPNumber = l.CustomerAccounts.FirstOrDefault()?.SAPCustomerNumber ?? "", CompanyName = l.CustomerAccounts.FirstOrDefault()?.CompanyName ?? "",
        ContactName = l.Contact, Email = l.Email, Login = l.Login, ActorAccountID = actor.AccountID, ActorName = actor.Name, ActionDate = DateTime.Now,
    });
}
