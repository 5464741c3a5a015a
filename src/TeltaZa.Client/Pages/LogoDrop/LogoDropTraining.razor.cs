/*
 * Nests a single-value holder for a style string inside LogoDropTraining.
 */
namespace TeltaZa.Client.Pages.LogoDrop
{
    public partial class LogoDropTraining
    {
        internal class StyleSearchForm
        {
            /// <summary>
            /// Starts as an empty string, so it is not null before assignment.
            /// </summary>
            public string Style { get; set; } = string.Empty;
        }
    }
}
