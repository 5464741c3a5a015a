/*
 * Exercises the credit application page while signed out. Each page test opens it from a complete
 * saved form and a solved captcha, changes it through the page's own inputs, submits, and reads
 * what the server's credit store kept. Sales organisation, currency and tax category come from the
 * country chosen on the page, not from the saved object. The last test posts an application
 * straight to the server and follows the administrator's download link.
 */
using System.Net.Http.Json;
using System.Text.Json;
using ApiServer.Store;
using Blazored.Modal;
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using TeltaZa.Client.Pages.CreditApp;
using TeltaZa.Shared.Models.Credit;
using TeltaZa.Tests.Client;
using TeltaZa.Tests.Server;

namespace TeltaZa.Tests.CreditApp;

/// <summary>
/// The credit application page, signed out, resuming a form saved in local storage with both
/// agreements accepted; the captcha is solved with a token of the server's captcha stand-in. Then
/// the administrator's download of the opted-in applications.
/// </summary>
public class CreditAppPageTests
{
    /// <summary>
    /// A form that fills every field the page requires for a US customer. Sales organisation and
    /// currency are left out because the page sets them. Tests change this to reach other cases.
    /// </summary>
    private static CreditObject Complete() => new()
    {
        country_customerType = "101", country_customerGroup = "20", additional_salesOffice = "S1",
        billing_companyName = "Acme Tees", billing_addressOne = "1 Main St", billing_city = "Austin",
        billing_state = "TX", billing_zip = "78701", billing_phone = "(512)555-0100", shipping_sameAsBilling = true,
        shipping_companyName = "Acme Tees", shipping_addressOne = "1 Main St", shipping_city = "Austin", shipping_zip = "78701", shipping_country = "US",
        contacts_buyer_nameFirst = "Ann", contacts_buyer_nameLast = "Buyer", contacts_buyer_phone = "(512)555-0101",
        contacts_buyer_email = "ann@acme.example", contacts_accounts_nameFirst = "Bob", contacts_accounts_nameLast = "Payable",
        contacts_accounts_phone = "(512)555-0102", contacts_accounts_email = "ap@acme.example",
        contacts_invoice_email = "invoices@acme.example", tax_Exempt = "0", tax_resaleTaxCert = "RC-1",
        applicant_name = "Ann Buyer", applicant_email = "ann@acme.example", applicant_agreesToTerms = "yes",
    };

    /// <summary>
    /// Answers the page's local-storage reads so that it resumes the given form with its language
    /// set and both agreements accepted, then solves the captcha. The caller owns the returned
    /// context and disposes of it.
    /// </summary>
    private static async Task<(ClientHarness, IRenderedComponent<CascadingBlazoredModal>)> OpenAsync(CreditObject saved)
    {
        var ctx = await ClientHarness.CreateAsync();
        ctx.JSInterop.Setup<string>("localStorage.getItem", "AppLanguage").SetResult("en-US");
        ctx.JSInterop.Setup<string>("localStorage.getItem", "CreditAppObject").SetResult(JsonSerializer.Serialize(saved));
        ctx.JSInterop.Setup<string>("localStorage.getItem", "CreditAppTerms_CBTC").SetResult("true");
        ctx.JSInterop.Setup<string>("localStorage.getItem", "CreditAppTerms_AuthorizedInternetReseller").SetResult("true");
        var cut = ctx.RenderPage<CreditAppPage>();
        cut.WaitForElement("button[type=submit]", PageSteps.Wait);
        // The token is fetched through a second client that goes straight to the server. It is
        // then handed to the page's success callback on the renderer's thread, as the captcha
        // widget would do.
        var token = await (await ctx.Server.CreateClient().PostAsync("/captcha/token", null)).Content.ReadAsStringAsync();
        var page = cut.FindComponent<CreditAppPage>();
        await cut.InvokeAsync(() => page.Instance.CallbackOnSuccess(token));
        return (ctx, cut);
    }

    [Fact]
    public async Task CompleteUsApplicationIsStoredAndItsIdShown()
    {
        var (ctx, cut) = await OpenAsync(Complete());
        await using var _ = ctx;
        cut.Act(() => cut.Find("form").Submit());

        // The server's store is read directly; because the submit runs asynchronously, the test
        // waits for its single entry.
        var store = ctx.Server.Get<CreditAppStore>();
        cut.Until(() => Assert.Single(store.Applications));
        var stored = JsonSerializer.Deserialize<CreditObject>(store.Applications[0].CreditObject!, SeedFile.Options)!;
        // 0010 and USD are filled in by the page for a US application; the saved form had neither.
        Assert.Equal(("Acme Tees", "TX", "78701", "0010", "USD"), (stored.shipping_companyName, stored.shipping_state, stored.shipping_zip, stored.country_salesOrg, stored.additional_currency));
        Assert.Equal(("0", "RC-1", "ann@acme.example"), (stored.tax_Exempt, stored.tax_resaleTaxCert, stored.applicant_email));
        Assert.True(store.Applications[0].OptIn);
        cut.Until(() => Assert.Contains("reference number is: " + stored.credit_AppID, cut.Find(".modal").TextContent));
    }

    [Fact]
    public async Task MissingRequiredFieldShowsItsMessageAndDoesNotSubmit()
    {
        var (ctx, cut) = await OpenAsync(Complete());
        await using var _ = ctx;
        // Billing city and shipping city both start as Austin. Clearing the first input holding
        // that value is enough to fail validation.
        cut.Act(() => cut.FindComponents<InputText>().First(i => i.Instance.Value == "Austin").Find("input").Change(""));
        cut.Until(() => Assert.Contains("This field is required.", cut.Find(".validation-message").TextContent));

        // The submit handler has ended, having sent nothing.
        await cut.ActAsync(() => cut.Find("form").SubmitAsync());
        Assert.Empty(ctx.Server.Get<CreditAppStore>().Applications);
        Assert.Empty(cut.FindAll(".modal"));
    }

    [Fact]
    public async Task CanadianApplicationTakesCanadianRulesAndPostalCode()
    {
        var saved = Complete();
        // Tax exemption is set to 1 and the US state and ZIP are cleared. The Canadian rules then
        // replace them: the stored exemption comes back 0.
        saved.tax_Exempt = "1";
        (saved.billing_state, saved.shipping_zip) = (null, null);
        var (ctx, cut) = await OpenAsync(saved);
        await using var _ = ctx;
        // The second country radio switches the form to Canada, which swaps the state list for
        // provinces and removes Mail from the delivery options.
        cut.Act(() => cut.FindAll("input[name=countryRadio]")[1].Click());
        cut.Until(() => Assert.Contains(cut.FindAll("#billto select option"), o => o.TextContent == "Ontario"));
        Assert.DoesNotContain(cut.FindAll("#deliveryOptions option"), o => o.TextContent == "Mail");
        cut.Act(() => cut.FindAll("#billto select").First(s => s.QuerySelector("option[value=ON]") is not null).Change("ON"));
        cut.Act(() =>
        {
            // With shipping_zip cleared, the only masked input still showing 78701 is the billing
            // one. Typing and then blurring, as a user leaving the field does, ends in a stored
            // value of M5V 2T6.
            var zip = cut.FindAll("input[data-mask]").First(i => i.GetAttribute("value") == "78701");
            zip.Input("M5V2T6");
            zip.Blur();
        });

        cut.Act(() => cut.Find("form").Submit());
        var store = ctx.Server.Get<CreditAppStore>();
        cut.Until(() => Assert.Single(store.Applications));
        var stored = JsonSerializer.Deserialize<CreditObject>(store.Applications[0].CreditObject!, SeedFile.Options)!;
        // For Canada the page sets sales organisation 1010, currency CAD and tax category CTXJ.
        Assert.Equal(("1010", "CA", "CAD", "CTXJ", "0"), (stored.country_salesOrg, stored.shipping_country, stored.additional_currency, stored.tax_Cat, stored.tax_Exempt));
        Assert.Equal(("M5V 2T6", "ON"), (stored.shipping_zip, stored.shipping_state));
    }

    [Fact]
    public async Task TaxCertificateIsUploadedAndRemoved()
    {
        var (ctx, cut) = await OpenAsync(Complete());
        await using var _ = ctx;
        // The second tax-certificate button opens the upload dialog; confirming the dialog sends
        // the file to the server.
        cut.Act(() => cut.FindAll("button.taxCertButtons")[1].Click());
        cut.Act(() => cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary("%PDF-1"u8.ToArray(), "Scan.PDF", contentType: "application/pdf")));
        cut.Act(() => cut.Find(".modal button.btn-cb-primary").Click());

        var store = ctx.Server.Get<CreditAppStore>();
        cut.Until(() => Assert.Single(store.TaxCerts));
        // The stored name ends in a lower-case .pdf even though the file was named Scan.PDF.
        Assert.EndsWith("_taxCert.pdf", store.TaxCerts.Keys.Single());
        // The delete button's wrapper is shown only while a certificate is on file, and hidden
        // again once it is removed.
        cut.Until(() => Assert.DoesNotContain("hidden", cut.Find("#ca_btnDeleteCert_te").ParentElement!.ClassName));

        cut.Act(() => cut.Find("#ca_btnDeleteCert_te").Click());
        cut.Until(() => Assert.Empty(store.TaxCerts));
        cut.Until(() => Assert.Contains("hidden", cut.Find("#ca_btnDeleteCert_te").ParentElement!.ClassName));
    }

    [Fact]
    public async Task TaxCertificateOverFiveMegabytesIsRefusedWithAMessage()
    {
        var (ctx, cut) = await OpenAsync(Complete());
        await using var _ = ctx;
        cut.Act(() => cut.FindAll("button.taxCertButtons")[1].Click());
        // 5 * 1024 * 1024 + 1 is 5,242,881 bytes, one byte past the 5 MB limit.
        cut.Act(() => cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[5 * 1024 * 1024 + 1], "Scan.PDF", contentType: "application/pdf")));

        cut.Until(() => Assert.Contains("The file is larger than 5 MB.", cut.Markup));
        // The refused file leaves the dialog's confirm button disabled, and the store stays empty.
        Assert.True(cut.Find(".modal button.btn-cb-primary").HasAttribute("disabled"));
        Assert.Empty(ctx.Server.Get<CreditAppStore>().TaxCerts);
    }

    [Fact]
    public async Task AdministratorsOptInDownloadListsTheSubmittedApplication()
    {
        await using var ctx = await ClientHarness.CreateAsync(ServerFactory.Admin);
        var server = ctx.Server.CreateClient();
        var credit = Complete();
        // A captcha token from the server goes into the application. The application is then
        // posted with a fresh JsonSerializerOptions, which keeps CreditObject's property names as
        // declared instead of the camel case of the web defaults.
        credit.credit_Captcha = await (await server.PostAsync("/captcha/token", null)).Content.ReadAsStringAsync();
        (await server.PostAsJsonAsync("api/CreditApp", credit, new JsonSerializerOptions())).EnsureSuccessStatusCode();
        var page = ctx.RenderPage<TeltaZa.Client.Pages.Manage.Index>();
        page.Act(() => page.Find("button.btn-outline-primary").Click());
        var link = page.WaitForElement(".modal a[href*='PromoOptInData']", PageSteps.Wait).GetAttribute("href")!;

        // The link is fetched with the harness's signed-in client, so the download is made as the
        // administrator.
        var csv = await ctx.Services.GetRequiredService<HttpClient>().GetStringAsync(link);
        var id = ctx.Server.Get<CreditAppStore>().Applications.Single().CreditAppID;
        // Each data row follows a CRLF and begins with the application id, company, applicant name
        // and email.
        Assert.Contains($"\r\n{id},Acme Tees,Ann Buyer,ann@acme.example,", csv);
    }
}
