using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

using TeltaZa.Shared.Models.General;

namespace TeltaZa.Client.Pages.LogoDrop.LogoSelect
{
    /// <summary>
    /// Uploads a logo file for this session: the chosen file and the knock-out-background flag go
    /// to the page, whose answer is shown (its message when it failed).
    /// </summary>
    public partial class Upload
    {
        [Parameter, EditorRequired]
        public Func<IBrowserFile, bool, Task<ApiResponseResult<string>>> OnLogoImageUpload { get; set; } = default!;

        private IBrowserFile? File { get; set; }

        private bool KnockoutImageBackground { get; set; } = false;

        private bool IsUploading { get; set; } = false;

        private ApiResponseResult<string>? Response { get; set; }

        private void SetFile(InputFileChangeEventArgs e)
        {
            File = e.File;
            Response = null;
        }

        private async Task UploadAsync()
        {
            if (File is null)
                return;
            IsUploading = true;
            try
            {
                Response = await OnLogoImageUpload.Invoke(File, KnockoutImageBackground);
            }
            finally
            {
                IsUploading = false;
            }
        }
    }
}
