// Part of the stand-in backend: idea boards (each account's own boards, the suggested boards shown
// to an audience, and the copies made when a board is shared) with their items, and the share
// mails the server would have sent, seeded from Data/ideaboards.json. One instance per host (DI
// singleton); endpoints that change the lists lock the store while they do.
using TeltaZa.Shared.Models.IdeaBoard;

namespace ApiServer.Store;

public class IdeaBoardStore
{
    public List<StoredBoard> Boards { get; set; } = new();
    /// <summary>Share mails, in the order they were sent.</summary>
    public List<SentBoardMail> Mails { get; set; } = new();

    public static IdeaBoardStore Load() => SeedFile.Load<IdeaBoardStore>("ideaboards.json");

    public StoredBoard? Find(int boardId) => Boards.FirstOrDefault(b => b.BoardId == boardId);

    public int NextBoardId() => Boards.Select(b => b.BoardId).DefaultIfEmpty().Max() + 1;

    public int NextItemId() => Boards.SelectMany(b => b.Items).Select(i => i.ItemId).DefaultIfEmpty().Max() + 1;

    /// <summary>The boards that share one custom sort: the suggested boards, or an account's own
    /// boards (live and archived together).</summary>
    public List<StoredBoard> SortScope(StoredBoard board) => SortScope(board.Suggested, board.CreatedBy);

    public List<StoredBoard> SortScope(bool suggested, int account) => Boards
        .Where(b => suggested ? b.Suggested : !b.Suggested && b.SharedFrom is null && b.CreatedBy == account)
        .OrderBy(b => b.SortOrder).ThenBy(b => b.BoardId).ToList();

    /// <summary>Numbers a custom sort 1, 2, 3… in the given order.</summary>
    public static void Renumber(List<StoredBoard> scope)
    {
        for (var i = 0; i < scope.Count; i++) scope[i].SortOrder = i + 1;
    }

    /// <summary>A new board holding copies of the source's items, last in its owner's custom sort.</summary>
    public StoredBoard Copy(StoredBoard source, string title, int owner, int? sharedFrom = null)
    {
        var now = DateTime.Now;
        var copy = new StoredBoard
        {
            BoardId = NextBoardId(), BoardTitle = title, CreatedBy = owner, CreateDate = now, UpdateDate = now, SharedFrom = sharedFrom,
        };
        var itemId = NextItemId();
        copy.Items = source.Items.Select(i => new IdeaBoardItem
        {
            ItemId = itemId++, BoardId = copy.BoardId, Style = i.Style, ColorCode = i.ColorCode, Logo = i.Logo, Image = i.Image,
        }).ToList();
        Add(copy);
        return copy;
    }

    public void Add(StoredBoard board)
    {
        var scope = SortScope(board);
        Boards.Add(board);
        if (board.SharedFrom is null)
        {
            scope.Add(board);
            Renumber(scope);
        }
    }
}

/// <summary>A board as the store keeps it. Suggested boards are shown to the accounts that match
/// their audience (a null audience value matches every account); a shared copy (SharedFrom set)
/// belongs to no account's list.</summary>
public class StoredBoard
{
    public int BoardId { get; set; }
    public string BoardTitle { get; set; } = string.Empty;
    public int CreatedBy { get; set; }
    public DateTime CreateDate { get; set; }
    public DateTime UpdateDate { get; set; }
    public int SortOrder { get; set; }
    public bool Archive { get; set; }
    public bool Suggested { get; set; }
    public string? SalesOrg { get; set; }
    public int? CustomerGroup { get; set; }
    public int? CustomerType { get; set; }
    /// <summary>A MenuUserType.UserType.</summary>
    public string? MenuUserType { get; set; }
    /// <summary>The board this one was shared from.</summary>
    public int? SharedFrom { get; set; }
    /// <summary>In the order they were added.</summary>
    public List<IdeaBoardItem> Items { get; set; } = new();

    public IdeaBoard ToModel() => new()
    {
        BoardId = BoardId, BoardTitle = BoardTitle, CreatedBy = CreatedBy, CreateDate = CreateDate, UpdateDate = UpdateDate,
        SortOrder = SortOrder, Archive = Archive, ItemCount = Items.Count,
        Images = string.Join(",", Enumerable.Reverse(Items).Select(i => i.Image)),
    };
}

/// <summary>A share mail: who sent which board to whom, and the shared copy it links to.</summary>
public class SentBoardMail
{
    public int BoardId { get; set; }
    public int SharedBoardId { get; set; }
    public string FromName { get; set; } = string.Empty;
    public string FromEmail { get; set; } = string.Empty;
    public List<string> Recipients { get; set; } = new();
    public string Message { get; set; } = string.Empty;
    public DateTime SentDate { get; set; }
}
