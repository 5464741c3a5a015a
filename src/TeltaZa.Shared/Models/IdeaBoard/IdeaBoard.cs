namespace TeltaZa.Shared.Models.IdeaBoard
{
    /// <summary>
    /// An idea board: a named list of products (style, colour, logo) kept by an account. The last
    /// three members are only the board list's display state and mean nothing to the server.
    /// </summary>
    public class IdeaBoard
    {
        public int BoardId { get; set; }
        public string BoardTitle { get; set; } = string.Empty;
        /// <summary>The extranet account id of the owner.</summary>
        public int CreatedBy { get; set; }
        public DateTime CreateDate { get; set; }
        /// <summary>Changes whenever the board is saved or an item is added to it.</summary>
        public DateTime UpdateDate { get; set; }
        public int? ItemCount { get; set; }
        /// <summary>The image names of the board's items, comma-separated, newest first.</summary>
        public string Images { get; set; } = string.Empty;
        /// <summary>The board's place in its owner's custom sort (1 is first).</summary>
        public int? SortOrder { get; set; }
        public bool? Archive { get; set; }

        public string styles { get; set; } = string.Empty;
        public bool showArchiveDelete { get; set; }
        public bool showDeleteConfirm { get; set; }
    }
}
