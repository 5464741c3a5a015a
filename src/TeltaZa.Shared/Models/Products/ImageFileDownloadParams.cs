/*
 * Groups three format flags, a list of image names and a zip file name for one download request;
 * images and zipFileName stay null unless set.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TeltaZa.Shared.Models.Products
{
    public class ImageFileDownloadParams
    {
        public bool includeJPGWeb { get; set; }
        public bool includeJPGPrint { get; set; }
        public bool includeHiRes { get; set; }
        public List<string> images { get; set; }
        public string zipFileName { get; set; }
    }
}
