/*
 * Holds the logo-drop page's form models, a render item pairing Base64 text with a colour-up id,
 * and a page-flow object recording the user's logo choice. The form models are checked through
 * DataAnnotations attributes, and PageFlow keeps the chosen path and search sub-path, each changed
 * only through its own setter.
 */
namespace TeltaZa.Client.Pages.LogoDrop
{
	using System.ComponentModel.DataAnnotations;

    public class Validation
	{
        public class LogoSearchAll
        {
            /// <summary>
            /// Required rejects the empty default, so Filter must hold 3 to 100 characters.
            /// </summary>
            [Required]
            [StringLength(100, ErrorMessage = "Please enter at least 3 characters.", MinimumLength = 3)]
            public string Filter { get; set; } = string.Empty;
        }

        public class LogoSearchSingle
        {
            /// <summary>
            /// The same message appears when the text exceeds 100 characters, even though it names
            /// only the minimum.
            /// </summary>
            [Required]
            [StringLength(100, ErrorMessage = "Please enter at least 9 characters.", MinimumLength = 9)]
            public string MaterialNumber { get; set; } = string.Empty;

            [Required]
            [StringLength(100, ErrorMessage = "Please enter at least 2 characters.", MinimumLength = 2)]
            public string LogoNumber { get; set; } = string.Empty;

            /// <summary>
            /// ColorUp and OrderNumber have no attributes, so any value, including empty, passes
            /// validation.
            /// </summary>
            public string ColorUp { get; set; } = string.Empty;

            public string OrderNumber { get; set; } = string.Empty;
        }   
    }


    public class ColorUpForRender
	{
		public string Base64 { get; set; }
		public int ColorUpId { get; set; }
	}

    public class PageFlow
    {
        public LogoChoice Logo = new LogoChoice();

        public class LogoChoice
        {
            /// <summary>
            /// Both properties start at their enum's first member (OnFileSAP, SearchAll) until a
            /// setter runs.
            /// </summary>
            public Path CurrentPath { get; private set; }
            public SearchSubPath CurrentSearchSubPath { get; private set; }
            public enum Path
            {
                OnFileSAP,
                OnFileSearch,
                Upload
            }

            public enum SearchSubPath
            {
                SearchAll,
                SearchSingle
            }

            public void SetLogoChoicePath(Path path)
            {
                CurrentPath = path;
            }
            /// <summary>
            /// Setting the path leaves the search sub-path unchanged, so an earlier value stays in
            /// place.
            /// </summary>
            public void SetLogoSearchSubPath(SearchSubPath path)
            {
                CurrentSearchSubPath = path;
            }
        }
    }
}
