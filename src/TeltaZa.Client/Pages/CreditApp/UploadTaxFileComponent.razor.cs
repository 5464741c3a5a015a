/*
 * Lets the user pick one PDF or TIFF tax certificate inside a modal, packs it into a multipart
 * form as soon as it is picked, and posts that form when the upload button is pressed.
 * OnInputFileChange builds the form and sets fileSelected, which enables the button. Submit sends
 * the form and either closes the modal with the stored file name or rebuilds the form from
 * lastPick. The button caption switches between an English and a French span according to Culture.
 */
using System.Globalization;
using System.Net.Http.Headers;
using Blazored.LocalStorage;
using Blazored.Modal;
using Blazored.Modal.Services;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace TeltaZa.Client.Pages.CreditApp {
    public class UploadTaxFileComponent : ComponentBase {
        [Inject]
        private HttpClient httpClient { get; set; } = null!;
        [Inject]
        private ISyncLocalStorageService localStorage { get; set; } = null!;
        [Inject]
        private IToastService toastService { get; set; } = null!;
        [CascadingParameter]
        BlazoredModalInstance BlazoredModal { get; set; } = default!;
        [Parameter, EditorRequired]
        public CultureInfo Culture { get; set; } = default!;
        [Parameter, EditorRequired]
        public string appID { get; set; } = default!;

        private string fileName = default!;
        private bool fileSelected = false;


        /// <summary>
        /// Only an exact "en-US" or "fr-FR" name shows a caption: for "en-CA" both properties yield
        /// "hidden" and the button shows no text.
        /// </summary>
        private string text_en => Culture.Name == "en-US" ? "" : "hidden";
        private string text_fr => Culture.Name == "fr-FR" ? "" : "hidden";
        public string taxCert = string.Empty;
        private long maxFileSize = 1024 * 1024 * 5;
        /// <summary>
        /// Holds the form the next Submit posts; it is replaced on every pick so that a previous
        /// file never travels with the new one.
        /// </summary>
        private MultipartFormDataContent content = new MultipartFormDataContent();
        private InputFileChangeEventArgs lastPick = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "container");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "float-start");
            builder.OpenComponent<InputFile>(5);
            builder.AddAttribute(6, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnInputFileChange));
            builder.AddAttribute(7, "accept", ".pdf, .tiff");
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(8, "\n        ");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "float-end");
            builder.OpenElement(11, "button");
            builder.AddAttribute(12, "onclick", EventCallback.Factory.Create(this, Submit));
            builder.AddAttribute(13, "type", "button");
            // The button stays disabled until a pick has been packed into the form; Blazor drops
            // the attribute entirely when the value is false.
            builder.AddAttribute(14, "disabled", !fileSelected);
            builder.AddAttribute(15, "class", "btn-cb-primary");

            builder.OpenElement(16, "span");
            builder.AddAttribute(17, "class", text_en);
            builder.AddContent(18, "Upload");
            builder.CloseElement();

            builder.AddMarkupContent(19, "\n                ");

            builder.OpenElement(20, "span");
            builder.AddAttribute(21, "class", text_fr);
            builder.AddContent(22, "Télécharger");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        async Task OnInputFileChange(InputFileChangeEventArgs e)
        {
            content = new MultipartFormDataContent();
            lastPick = e;
            var file = e.File;
            // The read stream is capped at 5 MB (1024 * 1024 * 5 = 5,242,880 bytes); a larger file
            // makes OpenReadStream throw, and it is refused with a message.
            StreamContent fileContent;
            try
            {
                fileContent = new StreamContent(file.OpenReadStream(maxFileSize));
            }
            catch (IOException)
            {
                // Keeping the button disabled stops the empty form created above from being
                // posted.
                fileSelected = false;
                toastService.ShowError(Culture.Name == "fr-FR" ? "Le fichier dépasse 5 Mo." : "The file is larger than 5 MB.");
                return;
            }
            fileContent.Headers.ContentType = new MediaTypeHeaderValue(file.ContentType);

            // The extension only tests whether the name contains ".pdf", ignoring case: appID "42"
            // with "Scan.PDF" gives "42_taxCert.pdf", while "scan.tif" gives "42_taxCert.tiff".
            fileName = appID + "_taxCert" + (file.Name.ToLower().Contains(".pdf") ? ".pdf" : ".tiff");
            // The part name is passed with its quotes included, and fileName becomes the file name
            // the server receives.
            content.Add(content: fileContent, "\"file\"", fileName);
            fileSelected = true;
            return;
        }
        private async Task Submit()
        {
            var uploadResponse = await httpClient.PostAsync("/api/CreditApp/TaxCert", content);
            // A success status closes the modal and hands fileName back to the caller as the modal
            // result.
            if (uploadResponse.IsSuccessStatusCode)
                await BlazoredModal.CloseAsync(ModalResult.Ok(fileName));
            else
                // The sent form cannot be read again, so it is rebuilt from the same pick for a retry.
                await OnInputFileChange(lastPick);
        }
    }
}
