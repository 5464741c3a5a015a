// Stand-in backend, the rep tools: the daily order report of a rep's accounts and the carrier page
// of an order's tracking, the accounts and logos of the logo search (logo images are plain
// one-colour PNGs), billing document copies by mail, program requests, the year-over-year sales of
// a rep's accounts and its PDF export. The PDF renderer is a plain stand-in: a one-page PDF listing
// the account and the yearly figures it is sent (the chart images are not drawn).
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Text;
using System.Text.Json;
using ApiServer.Store;
using TeltaZa.Shared.Models.Account;
using TeltaZa.Shared.Models.MiscForms;

namespace ApiServer.Endpoints;

public static class RepToolsEndpoints
{
    /// <summary>The most logos one search answers (the logo search page notes when it is reached).</summary>
    public const int LogoCap = 1500;

    public static void AddServices(IServiceCollection services) => services.AddSingleton<RepToolsStore>();

    public static void Map(WebApplication app)
    {
        app.MapGet("/account/{repSap}/DailyReport", (string repSap, string? OrdersDate, HttpContext context, CoreStore core, OrderStore orders) =>
        {
            var caller = context.CurrentUser();
            if (caller is null) return Results.Unauthorized();
            if (!AccountEndpoints.IsStaff(caller) && caller.RepSAPNumber != repSap) return Results.StatusCode(403);
            return DateTime.TryParseExact(OrdersDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day)
                ? Results.Ok(orders.DailyReport(repSap, day, core))
                : Results.BadRequest();
        });

        // The carrier's tracking page for the order's shipments with the first shipment's carrier.
        app.MapGet("/api/Orders/Tracking", (string? OrderNumber, OrderStore orders) =>
        {
            var tracking = orders.FindOrder(OrderNumber)?.Tracking;
            if (tracking is null || tracking.Count == 0) return Results.NotFound();
            var carrier = tracking[0].Carrier;
            var numbers = tracking.Where(t => t.Carrier == carrier).Select(t => t.Number.Trim());
            return Results.Text(carrier switch
            {
                "UPS" => $"https://wwwapps.ups.com/WebTracking/track?trackNums={string.Join("%0D%0A", numbers)}&track.x=Track",
                "FEDEX" => $"https://www.fedex.com/fedextrack/summary?trknbr={string.Join(",", numbers)}",
                "UNITED" => $"https://tools.usps.com/go/TrackConfirmAction_input?tLabels={string.Join(",", numbers)}",
                _ => $"https://www.purolator.com/purolator/ship-track/tracking-details.page?pin={string.Join(",", numbers)}",
            });
        });

        // Staff pick the sold-tos by the first character of their name; a rep gets the sold-tos on
        // the rep's access list and a customer their own, whatever the character.
        app.MapGet("/api/orders/accountlist", (string? firstCharacter, HttpContext context, CoreStore core) =>
        {
            var caller = context.CurrentUser();
            if (caller is null) return Results.Unauthorized();
            var soldTos = core.SAPAccounts.Where(a => a.SAPNumber == a.BaseAccount);
            var accounts = AccountEndpoints.IsStaff(caller)
                ? soldTos.Where(a => !string.IsNullOrEmpty(firstCharacter) && a.AccountName.StartsWith(firstCharacter, StringComparison.OrdinalIgnoreCase))
                : soldTos.Where(a => OrderEndpoints.MaySee(caller, a.SAPNumber, core));
            return Results.Ok(accounts.Select(a => new OrderAccount
            {
                Name = a.AccountName, Number = a.SAPNumber, Address = $"{a.Address1}, {a.City}, {a.State} {a.PostalCode}",
            }).ToList());
        });

        app.MapGet("/api/SAPAccount/Logos", (string? SAPAccountNumber, string? LogoNumber, string? LogoDescription, HttpContext context, CoreStore core, LogoStore logos) =>
        {
            var caller = context.CurrentUser();
            if (caller is null) return Results.Unauthorized();
            var account = SAPAccountNumber?.Trim().TrimStart('0');
            return Results.Ok(logos.Logos
                .Where(l => OrderEndpoints.MaySee(caller, l.Account, core))
                .Where(l => string.IsNullOrEmpty(account) || l.Account.TrimStart('0') == account)
                .Where(l => string.IsNullOrWhiteSpace(LogoNumber) || l.Number.Contains(LogoNumber.Trim(), StringComparison.OrdinalIgnoreCase))
                .Where(l => string.IsNullOrWhiteSpace(LogoDescription) || l.Description.Contains(LogoDescription.Trim(), StringComparison.OrdinalIgnoreCase))
                .OrderBy(l => l.Number).Take(LogoCap).Select(LogoStore.ToSAPAccountLogo).ToList());
        });

        app.MapGet("/emb_trueviews/{file}", (string file, LogoStore logos) =>
            logos.Logos.FirstOrDefault(l => l.FileName == file) is { } logo
                ? Results.File(PlaceholderPng.Solid(logo.Hex, 150, 100), "image/png")
                : Results.NotFound());

        // Copies of billing documents (comma separated, at most 25) of an account, mailed to the
        // address on file of the account's login; the answer is that address, or "No email".
        app.MapGet("/apis/orderhistory/docs/{account}/{documents}", (string account, string documents, HttpContext context, CoreStore core, OrderStore orders, RepToolsStore store) =>
        {
            var caller = context.CurrentUser();
            if (caller is null) return Results.Unauthorized();
            var sap = account.Trim().PadLeft(10, '0');
            var docs = documents.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).Select(d => d.PadLeft(10, '0')).ToList();
            var owned = orders.OrdersFor(sap).SelectMany(o => o.Invoices).ToHashSet();
            if (docs.Count == 0 || docs.Count > 25 || !docs.All(owned.Contains))
                return Results.Text("Not a billing document of this account.", statusCode: 400);
            var soldTo = core.SAPAccounts.FirstOrDefault(a => a.SAPNumber == sap)?.BaseAccount;
            var accountId = core.SAPAccounts.FirstOrDefault(a => a.SAPNumber == soldTo)?.AccountId;
            var email = int.TryParse(accountId, out var id) ? core.FindAccount(id)?.Email : null;
            if (string.IsNullOrEmpty(email)) return Results.Text("No email");
            lock (store) store.DocumentMails.Add(new DocumentMail(sap, docs, email, caller.Login));
            return Results.Text(email);
        });

        // Required fields as the model marks them, and every style at least 7 characters.
        app.MapPost("/api/ProgramRequest", (ProgramRequest request, HttpContext context, RepToolsStore store) =>
        {
            if (context.CurrentUser() is null) return Results.Unauthorized();
            var errors = new List<ValidationResult>();
            Validator.TryValidateObject(request, new ValidationContext(request), errors, true);
            if (request.Styles.Any(s => s is null || s.Trim().Length < 7))
                errors.Add(new ValidationResult("Styles must have at least 7 characters."));
            if (errors.Count > 0) return Results.Text(string.Join(" ", errors.Select(e => e.ErrorMessage)), statusCode: 400);
            lock (store) store.ProgramRequests.Add(request);
            return Results.Ok();
        });

        // The accounts (sold-tos and ship-tos) on a rep's access list with their monthly sales.
        app.MapGet("/apis/crm/AccountAccess", (string? id, HttpContext context, CoreStore core, OrderStore orders) =>
        {
            var caller = context.CurrentUser();
            if (caller is null) return Results.Unauthorized();
            if (!AccountEndpoints.IsStaff(caller) && caller.RepSAPNumber != id) return Results.Ok(new List<SAPExtranetsFullAccountAccessList>());
            return Results.Ok(core.SAPAccounts.Where(a => !string.IsNullOrEmpty(id) && a.AccessListKey == id).Select(a => new SAPExtranetsFullAccountAccessList
            {
                AccessListKey = int.TryParse(a.AccessListKey, out var key) ? key : null, AccountId = int.TryParse(a.AccountId, out var accountId) ? accountId : null,
                BaseAccount = a.BaseAccount, SAPNumber = a.SAPNumber, ParagonAccount = a.ParagonAccount, AccountName = a.AccountName, COName = a.CoName,
                POBoxCode = a.POBoxCode, Address1 = a.Address1, Address2 = a.Address2, Address3 = a.Address3, City = a.City, State = a.State,
                PostalCode = a.PostalCode, CountryCode = a.CountryCode, SalesCubes = orders.Cubes(a.SAPNumber),
            }).ToList());
        });

        app.MapPost("/apis/crm/YOYPDF", async (HttpContext context) =>
        {
            if (context.CurrentUser() is null) return Results.Unauthorized();
            var form = await context.Request.ReadFormAsync();
            var lines = new List<string> { form["AccountName"].ToString(), form["SAPNumber"].ToString(), form["Address"].ToString(), form["CityState"].ToString(), "", "Year    Net Sales    Total Invoiced" };
            foreach (var year in JsonSerializer.Deserialize<List<JsonElement>>(form["YearData"].FirstOrDefault() ?? "[]") ?? new())
                lines.Add($"{year.GetProperty("Year").GetInt32()}    {year.GetProperty("SubTotal").GetDecimal():0.00}    {year.GetProperty("Total").GetDecimal():0.00}");
            return Results.File(Pdf(lines), "application/pdf", form["AccountName"] + ".pdf");
        });
    }

    /// <summary>A one-page PDF with the lines in Helvetica, top to bottom.</summary>
    private static byte[] Pdf(List<string> lines)
    {
        static string Escape(string s) => new string(s.Select(c => c is < ' ' or > '~' ? '?' : c).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        var text = "BT /F1 12 Tf 16 TL 50 780 Td " + string.Join(" T* ", lines.Select(l => $"({Escape(l)}) Tj")) + " ET";
        var objects = new[]
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            $"<< /Length {text.Length} >>\nstream\n{text}\nendstream",
        };
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Length; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        var xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        foreach (var offset in offsets) pdf.Append($"{offset:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }
}
