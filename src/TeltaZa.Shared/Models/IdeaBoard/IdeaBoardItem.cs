namespace TeltaZa.Shared.Models.IdeaBoard
{
    /// <summary>A product on an idea board: a style in a colour, with a logo or none.</summary>
    public class IdeaBoardItem
    {
        public int ItemId { get; set; }
        public int BoardId { get; set; }
        /// <summary>The style number (first 8 characters of the material number).</summary>
        public string Style { get; set; } = string.Empty;
        public string ColorCode { get; set; } = string.Empty;
        public string Logo { get; set; } = string.Empty;
        /// <summary>The product image's name on the image server; the server sets it.</summary>
        public string Image { get; set; } = string.Empty;
    }
}
