// Stand-in backend, idea boards: an account's boards (paged with the x-pagination header, searched,
// sorted), the suggested boards for an audience, create, copy, update (title, archive), delete,
// the custom-sort reorder, a board's items (add, list, remove), sharing a board by mail (recorded,
// not sent), and the caller's menu user type.
using System.Text.Json;
using ApiServer.Store;
using Microsoft.AspNetCore.Authorization;
using TeltaZa.Shared.Authorization;
using TeltaZa.Shared.Models.General;
using TeltaZa.Shared.Models.IdeaBoard;
using TeltaZa.Shared.Models.Menus;
using TeltaZa.Shared.Models.Shared;

namespace ApiServer.Endpoints;

public static class IdeaBoardEndpoints
{
    public static void AddServices(IServiceCollection services) => services.AddSingleton(_ => IdeaBoardStore.Load());

    public static void Map(WebApplication app)
    {
        // Only this GET: the menu area serves /api/MenuUserType's PUT/POST and /api/MenuUserTypes.
        app.MapGet("/api/MenuUserType", (HttpContext context, CoreStore core) =>
        {
            var type = core.MenuUserTypeOf(context.CurrentUser()?.Role);
            return Results.Ok(new ApiResponseResult<MenuUserType> { Success = type is not null, Result = type });
        });

        var api = app.MapGroup("/apis/ideaboard");

        api.MapGet("/boards/{account:int}/{archive:bool}", (int account, bool archive, HttpContext context, IdeaBoardStore store, CatalogStore catalog) =>
        {
            if (context.CurrentUser() is not { } user) return Results.Unauthorized();
            if (user.AccountID != account) return Results.Forbid();
            lock (store)
                return Page(context, catalog, store.SortScope(false, account).Where(b => b.Archive == archive));
        });

        api.MapGet("/suggested", async (HttpContext context, IdeaBoardStore store, CatalogStore catalog, IAuthorizationService auth) =>
        {
            if (!await IsBoardAdmin(context, auth)) return Results.Forbid();
            var salesOrg = context.Request.Query["SalesOrg"].FirstOrDefault();
            lock (store)
                return Page(context, catalog, store.SortScope(true, 0).Where(b => !b.Archive && Matches(b.SalesOrg, salesOrg)));
        });

        api.MapGet("/userSuggested", (HttpContext context, IdeaBoardStore store, CatalogStore catalog) =>
        {
            if (context.CurrentUser() is null) return Results.Unauthorized();
            var q = context.Request.Query;
            lock (store)
                return Page(context, catalog, store.SortScope(true, 0).Where(b => !b.Archive
                    && Matches(b.SalesOrg, q["SalesOrg"]) && Matches(b.CustomerGroup?.ToString(), q["CustomerGroup"])
                    && Matches(b.CustomerType?.ToString(), q["CustomerType"]) && Matches(b.MenuUserType, q["MenuUserType"])));
        });

        api.MapPost("/board", (IdeaBoard board, HttpContext context, IdeaBoardStore store) =>
        {
            if (context.CurrentUser() is not { } user) return Results.Unauthorized();
            if (string.IsNullOrWhiteSpace(board.BoardTitle)) return Results.BadRequest("A board needs a name.");
            lock (store)
            {
                var now = DateTime.Now;
                var stored = new StoredBoard { BoardId = store.NextBoardId(), BoardTitle = board.BoardTitle.Trim(), CreatedBy = user.AccountID, CreateDate = now, UpdateDate = now };
                store.Add(stored);
                return Results.Text(stored.BoardId.ToString());
            }
        });

        api.MapPost("/copy/{id:int}", (int id, IdeaBoard board, HttpContext context, IdeaBoardStore store) =>
        {
            if (context.CurrentUser() is not { } user) return Results.Unauthorized();
            lock (store)
            {
                if (store.Find(id) is not { } source || !CanView(source, user)) return Results.NotFound();
                var title = string.IsNullOrWhiteSpace(board.BoardTitle) ? source.BoardTitle : board.BoardTitle.Trim();
                return Results.Text(store.Copy(source, title, user.AccountID).BoardId.ToString());
            }
        });

        api.MapPut("/ideaboard", async (IdeaBoard board, HttpContext context, IdeaBoardStore store, IAuthorizationService auth) =>
        {
            var admin = await IsBoardAdmin(context, auth);
            lock (store)
            {
                if (store.Find(board.BoardId) is not { } stored || !CanChange(stored, context.CurrentUser(), admin)) return Results.NotFound();
                if (!string.IsNullOrWhiteSpace(board.BoardTitle)) stored.BoardTitle = board.BoardTitle.Trim();
                if (board.Archive is { } archive) stored.Archive = archive;
                stored.UpdateDate = DateTime.Now;
                return Results.Ok(stored.ToModel());
            }
        });

        api.MapDelete("/boards/{id:int}", async (int id, HttpContext context, IdeaBoardStore store, IAuthorizationService auth) =>
        {
            var admin = await IsBoardAdmin(context, auth);
            lock (store)
            {
                if (store.Find(id) is not { } stored || !CanChange(stored, context.CurrentUser(), admin)) return Results.NotFound();
                // Its shared copies go with it.
                store.Boards.RemoveAll(b => b.BoardId == id || b.SharedFrom == id);
                IdeaBoardStore.Renumber(store.SortScope(stored));
                return Results.Ok();
            }
        });

        api.MapPut("/reorderBoards", async (ReorderParameters reorder, HttpContext context, IdeaBoardStore store, IAuthorizationService auth) =>
        {
            var admin = await IsBoardAdmin(context, auth);
            lock (store)
            {
                if (store.Find(reorder.itemId) is not { } moved || !CanChange(moved, context.CurrentUser(), admin)) return Results.NotFound();
                var scope = store.SortScope(moved);
                scope.Remove(moved);
                scope.Insert(Math.Clamp(reorder.place - 1, 0, scope.Count), moved);
                IdeaBoardStore.Renumber(scope);
                return Results.Ok();
            }
        });

        api.MapGet("/board/{id:int}", (int id, HttpContext context, IdeaBoardStore store) =>
        {
            lock (store)
                return store.Find(id) is { } board && CanView(board, context.CurrentUser()) ? Results.Ok(board.ToModel()) : Results.NotFound();
        });

        api.MapGet("/items/{id:int}", (int id, HttpContext context, IdeaBoardStore store) =>
        {
            lock (store)
                return store.Find(id) is { } board && CanView(board, context.CurrentUser()) ? Results.Ok(board.Items.ToList()) : Results.NotFound();
        });

        api.MapPost("/items", async (IdeaBoardItem item, HttpContext context, IdeaBoardStore store, IAuthorizationService auth) =>
        {
            if (string.IsNullOrWhiteSpace(item.Style)) return Results.BadRequest("An item needs a style.");
            var admin = await IsBoardAdmin(context, auth);
            lock (store)
            {
                if (store.Find(item.BoardId) is not { } board || !CanChange(board, context.CurrentUser(), admin)) return Results.NotFound();
                var added = new IdeaBoardItem
                {
                    ItemId = store.NextItemId(), BoardId = board.BoardId, Style = item.Style, ColorCode = item.ColorCode ?? "", Logo = item.Logo ?? "",
                    Image = item.Style + "_" + item.ColorCode,
                };
                board.Items.Add(added);
                board.UpdateDate = DateTime.Now;
                return Results.Ok(added);
            }
        });

        api.MapDelete("/items/{itemId:int}", async (int itemId, HttpContext context, IdeaBoardStore store, IAuthorizationService auth) =>
        {
            var admin = await IsBoardAdmin(context, auth);
            lock (store)
            {
                var board = store.Boards.FirstOrDefault(b => b.Items.Any(i => i.ItemId == itemId));
                if (board is null || !CanChange(board, context.CurrentUser(), admin)) return Results.NotFound();
                board.Items.RemoveAll(i => i.ItemId == itemId);
                board.UpdateDate = DateTime.Now;
                return Results.Ok();
            }
        });

        api.MapPut("/shareBoard", (ShareRequest mail, HttpContext context, IdeaBoardStore store) =>
        {
            var recipients = (mail.toEmail ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
            if (string.IsNullOrWhiteSpace(mail.fromName) || string.IsNullOrWhiteSpace(mail.fromEmail) || recipients.Count == 0)
                return Results.BadRequest("Name, email and at least one recipient are required.");
            lock (store)
            {
                if (store.Find(mail.boardId) is not { } board || !CanView(board, context.CurrentUser())) return Results.NotFound();
                var shared = store.Copy(board, board.BoardTitle, 0, board.BoardId);
                store.Mails.Add(new SentBoardMail
                {
                    BoardId = board.BoardId, SharedBoardId = shared.BoardId, FromName = mail.fromName, FromEmail = mail.fromEmail,
                    Recipients = recipients, Message = mail.emailMsg ?? "", SentDate = DateTime.Now,
                });
                return Results.Ok(shared.BoardId);
            }
        });
    }

    /// <summary>The share form as ShareBoardComponent sends it.</summary>
    public record ShareRequest(int boardId, string? fromName, string? fromEmail, string? toEmail, string? emailMsg);

    private static Task<bool> IsBoardAdmin(HttpContext context, IAuthorizationService auth) =>
        auth.AuthorizedFor(context.User, PolicyType.AtLeastUserAdmin);

    /// <summary>Own boards, suggested boards and shared copies can be seen by any signed-in user.</summary>
    private static bool CanView(StoredBoard board, UserLogin? user) =>
        user is not null && (board.CreatedBy == user.AccountID || board.Suggested || board.SharedFrom is not null);

    /// <summary>Own boards; suggested boards only by a board administrator.</summary>
    private static bool CanChange(StoredBoard board, UserLogin? user, bool admin) =>
        user is not null && board.SharedFrom is null && (board.Suggested ? admin : board.CreatedBy == user.AccountID);

    /// <summary>A board audience value matches when it is unset or equals the one asked for.</summary>
    private static bool Matches(string? boardValue, string? asked) => boardValue is null || boardValue == asked;

    /// <summary>Searches, sorts and pages a board list as the query asks (Search, Sort, PageNumber,
    /// PageSize), with the paging in the x-pagination header.</summary>
    private static IResult Page(HttpContext context, CatalogStore catalog, IEnumerable<StoredBoard> boards)
    {
        var q = context.Request.Query;
        var search = q["Search"].FirstOrDefault()?.Trim();
        if (!string.IsNullOrEmpty(search))
            boards = boards.Where(b => b.BoardTitle.Contains(search, StringComparison.OrdinalIgnoreCase) || b.Items.Any(i =>
                (i.Style + i.ColorCode).Contains(search, StringComparison.OrdinalIgnoreCase)
                || catalog.FindStyle(i.Style)?.Name.Contains(search, StringComparison.OrdinalIgnoreCase) == true));
        boards = q["Sort"].FirstOrDefault() switch
        {
            "DescAsc" => boards.OrderBy(b => b.BoardTitle, StringComparer.OrdinalIgnoreCase),
            "DateAsc" => boards.OrderBy(b => b.CreateDate),
            "DateDesc" => boards.OrderByDescending(b => b.CreateDate),
            "Custom" => boards.OrderBy(b => b.SortOrder),
            _ => boards.OrderByDescending(b => b.UpdateDate),
        };
        var all = boards.ToList();
        var size = int.TryParse(q["PageSize"], out var s) && s > 0 ? s : 20;
        var pages = (all.Count + size - 1) / size;
        var page = int.TryParse(q["PageNumber"], out var p) ? Math.Clamp(p, 1, Math.Max(pages, 1)) : 1;
        var info = new PaginationInfo
        {
            CurrentPage = page, PageSize = size, TotalCount = all.Count, TotalPages = pages, HasPrevious = page > 1, HasNext = page < pages,
        };
        context.Response.Headers["x-pagination"] = JsonSerializer.Serialize(info);
        return Results.Ok(all.Skip((page - 1) * size).Take(size).Select(b => b.ToModel()).ToList());
    }
}
