// Stand-in backend, the credit application: submitting an application (checked again here, with
// the captcha stand-in's token), tax certificate upload and removal, the CSV of the applications
// that opted in to marketing, the captcha stand-in's tokens (its script is wwwroot/captcha/api.js)
// and the card-entry stand-in: request ids, a card-entry page that stores no card, and the stored
// card of a request (none, i.e. unpaid, unless a test sets one in CreditAppStore.Cards).
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Text;
using System.Text.Json;
using ApiServer.Store;
using TeltaZa.Shared.Authorization;
using TeltaZa.Shared.Models.Cart;
using TeltaZa.Shared.Models.Credit;
using TeltaZa.Shared.Models.General;

namespace ApiServer.Endpoints;

public static class CreditAppEndpoints
{
    public static void AddServices(IServiceCollection services) => services.AddSingleton<CreditAppStore>();

    public static void Map(WebApplication app)
    {
        app.MapPost("/api/CreditApp", async (HttpContext context, CreditAppStore store) =>
        {
            var json = await new StreamReader(context.Request.Body).ReadToEndAsync();
            var credit = JsonSerializer.Deserialize<CreditObject>(json, SeedFile.Options);
            if (credit is null)
                return Results.Text("No application.", statusCode: 400);
            var errors = Validate(credit);
            if (errors.Count == 0 && !store.UseCaptchaToken(credit.credit_Captcha))
                errors.Add("The captcha was not solved.");
            return errors.Count > 0
                ? Results.Text(string.Join("<br>", errors), statusCode: 400)
                : Results.Ok(store.Add(credit, json));
        });

        app.MapPost("/api/CreditApp/TaxCert", async (HttpContext context, CreditAppStore store) =>
        {
            var file = context.Request.HasFormContentType ? (await context.Request.ReadFormAsync()).Files["file"] : null;
            var name = SafeName(file?.FileName);
            if (file is null || name.Length == 0)
                return Results.BadRequest("No file.");
            using var data = new MemoryStream();
            await file.CopyToAsync(data);
            lock (store) store.TaxCerts[name] = data.ToArray();
            return Results.Ok(name);
        });

        app.MapDelete("/api/CreditApp/TaxCert/{name}", (string name, CreditAppStore store) =>
        {
            lock (store) return store.TaxCerts.Remove(SafeName(name)) ? Results.Ok() : Results.NotFound();
        });

        app.MapGet("/api/CreditApp/PromoOptInData", (string startDate, string endDate, CreditAppStore store) =>
        {
            if (!DateTime.TryParse(startDate, CultureInfo.InvariantCulture, out var start) || !DateTime.TryParse(endDate, CultureInfo.InvariantCulture, out var end))
                return Results.BadRequest("Dates as month/day/year.");
            var csv = new StringBuilder("CreditAppID,CompanyName,ApplicantName,ApplicantEmail,Created\r\n");
            lock (store)
                foreach (var a in store.Applications.Where(a => a.OptIn && a.Created >= start.Date && a.Created < end.Date.AddDays(1)))
                {
                    var credit = JsonSerializer.Deserialize<CreditObject>(a.CreditObject!, SeedFile.Options)!;
                    csv.AppendJoin(',', new[] { a.CreditAppID, a.CompanyName, credit.applicant_name, credit.applicant_email, a.Created.ToString("yyyy-MM-dd HH:mm") }.Select(Csv)).Append("\r\n");
                }
            return Results.File(Encoding.UTF8.GetBytes(csv.ToString()), "text/csv", "PromoOptInData.csv");
        }).RequireAuthorization(PolicyType.IsAdmin);

        app.MapPost("/captcha/token", (CreditAppStore store) => Results.Text(store.IssueCaptchaToken()));

        app.MapGet("/apis/SnapAPI/creditapp/reqID/{org}", (string org, CreditAppStore store) =>
        {
            var id = Guid.NewGuid().ToString("N");
            lock (store) store.CardRequests[id] = org;
            return Results.Ok(new ApiResponseResult<SSOResp> { Success = true, Result = new SSOResp { requestid = id, token = id } });
        });

        app.MapGet("/api/Site/PayUrl", () => Results.Text("/apis/SnapAPI/pay/"));

        app.MapGet("/apis/SnapAPI/pay/{req}", (string req) => Results.Content(
            "<!DOCTYPE html><html><body style=\"font-family:sans-serif\"><h4>Card entry (payment service stand-in)</h4>"
            + $"<p>Request {System.Net.WebUtility.HtmlEncode(req)}. Cards are not taken here: no card is stored, the request stays unpaid.</p></body></html>",
            "text/html"));

        app.MapGet("/apis/SnapAPI/creditapp/details/{req}", (string req, CreditAppStore store) =>
        {
            lock (store)
            {
                if (!store.CardRequests.ContainsKey(req))
                    return Results.NotFound(new ApiResponseResult<CreditAppDetailsResp> { Message = $"Unknown request {req}." });
                var card = store.Cards.GetValueOrDefault(req);
                return Results.Ok(new ApiResponseResult<CreditAppDetailsResp>
                {
                    Success = true,
                    Result = new CreditAppDetailsResp { status = card is null ? "unpaid" : "paid", message = card is null ? "No card stored." : "", paymentmethod = card },
                });
            }
        });
    }

    /// <summary>
    /// The form's checks: the model's rules (the delivery emails only for the deliveries chosen),
    /// customer group, agreement to both terms, and for US applications a resale certificate number
    /// when tax exempt; an ASI number for the customer types that need one.
    /// </summary>
    public static List<string> Validate(CreditObject c)
    {
        var results = new List<ValidationResult>();
        Validator.TryValidateObject(c, new ValidationContext(c), results, validateAllProperties: true);
        var notAsked = new List<string>();
        if (c.contacts_invoice_delivery != "Z") notAsked.Add(nameof(c.contacts_invoice_email));
        if (c.contacts_statements_delivery != "true") notAsked.Add(nameof(c.contacts_statements_email));
        if (c.contacts_acknowledgement_delivery != "true") notAsked.Add(nameof(c.contacts_acknowledgement_email));
        var errors = results.Where(r => !r.MemberNames.All(notAsked.Contains))
            .Select(r => $"{string.Join(", ", r.MemberNames)}: {r.ErrorMessage}").ToList();
        if (string.IsNullOrEmpty(c.country_customerGroup))
            errors.Add("country_customerGroup: Please select a country and a customer type.");
        if (c.applicant_agreesToTerms != "yes")
            errors.Add("applicant_agreesToTerms: Both agreements must be accepted.");
        if (c.country_salesOrg == "0010" && c.tax_Exempt == "0" && string.IsNullOrEmpty(c.tax_resaleTaxCert))
            errors.Add("tax_resaleTaxCert: A resale certificate number is required.");
        if ((c.country_customerType == "116" || c.country_customerType == "173") && string.IsNullOrEmpty(c.additional_asiNumber))
            errors.Add("additional_asiNumber: An ASI number is required.");
        return errors;
    }

    /// <summary>The file name alone, with only letters, digits, '.', '_' and '-'.</summary>
    private static string SafeName(string? name) =>
        new string(Path.GetFileName(name ?? "").Where(ch => char.IsAsciiLetterOrDigit(ch) || ch is '.' or '_' or '-').ToArray()).TrimStart('.');

    private static string Csv(string? value) =>
        value is not null && value.IndexOfAny([',', '"', '\r', '\n']) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value ?? "";
}
