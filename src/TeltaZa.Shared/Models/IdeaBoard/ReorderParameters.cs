namespace TeltaZa.Shared.Models.IdeaBoard
{
    /// <summary>
    /// Moves one board (itemId) of an account's list to a new place in the custom sort; the boards
    /// between its old and new place shift by one.
    /// </summary>
    public class ReorderParameters
    {
        public int boardId { get; set; }
        public int place { get; set; }
        public DateTime datePlace { get; set; }
        public int itemId { get; set; }
        public int account { get; set; }
        public bool archive { get; set; }
        public bool isCA { get; set; }
        public string salesOrg { get; set; } = string.Empty;
        public bool suggested { get; set; }
    }
}
