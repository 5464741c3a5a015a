// Stand-in backend, the menu editor (administrators only): the whole menu tree of FrameStore with
// insert, update, delete, logo upload and cascading a node's audience lists to its descendants; the
// lookups of CoreStore (sales orgs, customer groups and types, menu user types) with save; the
// permission presets of MenuAdminStore. The signed-in user's own menu user type
// (GET /api/MenuUserType) is not served here.
using ApiServer.Store;
using TeltaZa.Shared.Authorization;
using TeltaZa.Shared.Models.General;
using TeltaZa.Shared.Models.Menus;

namespace ApiServer.Endpoints;

public static class MenuAdminEndpoints
{
    public static void AddServices(IServiceCollection services) => services.AddSingleton(_ => MenuAdminStore.Load());

    public static void Map(WebApplication app)
    {
        // Logos are shown on the public menu too.
        app.MapGet("/api/menu/logo/{name}", (string name, MenuAdminStore store) =>
            store.Logos.TryGetValue(name, out var logo) ? Results.Bytes(logo.Bytes, logo.ContentType) : Results.NotFound());

        var admin = app.MapGroup("").RequireAuthorization(PolicyType.IsAdmin);

        admin.MapGet("/api/Menu", (FrameStore frame) => Results.Ok(frame.Menus.OrderBy(n => n.DisplayOrder)));

        // A new node takes its DisplayOrder; its siblings from that order on move one down.
        admin.MapPut("/api/Menu", (MenuNode node, HttpContext context, FrameStore frame) =>
        {
            lock (frame)
            {
                var siblings = MenuAdminStore.Siblings(frame, node.ParentNodeID);
                if (siblings is null)
                    return Results.NotFound($"No menu node {node.ParentNodeID}.");
                foreach (var sibling in siblings.Where(s => s.DisplayOrder >= node.DisplayOrder))
                    sibling.DisplayOrder++;
                node.MenuNodeID = MenuAdminStore.All(frame.Menus).Select(n => n.MenuNodeID).DefaultIfEmpty().Max() + 1;
                node.ChildNodes = new List<MenuNode>();
                Stamp(node, context);
                siblings.Add(node);
                return Results.Ok(node);
            }
        });

        // An update keeps the node's place in the tree and its children.
        admin.MapPost("/api/Menu", (MenuNode node, HttpContext context, FrameStore frame) =>
        {
            lock (frame)
            {
                var existing = MenuAdminStore.All(frame.Menus).FirstOrDefault(n => n.MenuNodeID == node.MenuNodeID);
                if (existing is null)
                    return Results.NotFound($"No menu node {node.MenuNodeID}.");
                var siblings = MenuAdminStore.Siblings(frame, existing.ParentNodeID)!;
                node.ParentNodeID = existing.ParentNodeID;
                node.ChildNodes = existing.ChildNodes;
                Stamp(node, context);
                siblings.Remove(existing);
                siblings.Add(node);
                return Results.Ok(node);
            }
        });

        admin.MapDelete("/api/Menu/{id:int}", (int id, FrameStore frame) =>
        {
            lock (frame)
            {
                var node = MenuAdminStore.All(frame.Menus).FirstOrDefault(n => n.MenuNodeID == id);
                if (node is null)
                    return Results.NotFound($"No menu node {id}.");
                MenuAdminStore.Siblings(frame, node.ParentNodeID)!.Remove(node);
                return Results.Ok();
            }
        });

        // The uploaded file is kept under a new name; the answer is its address as plain text.
        admin.MapPost("/api/menu/logo", async (HttpContext context, MenuAdminStore store) =>
        {
            var file = (await context.Request.ReadFormAsync()).Files["logoFile"];
            if (file is null)
                return Results.BadRequest("No logoFile.");
            using var bytes = new MemoryStream();
            await file.CopyToAsync(bytes);
            var name = Guid.NewGuid().ToString("N") + Path.GetExtension(file.FileName).ToLowerInvariant();
            lock (store)
                store.Logos[name] = (file.ContentType ?? "application/octet-stream", bytes.ToArray());
            return Results.Text("/api/menu/logo/" + name);
        });

        admin.MapPost("/api/menu/cascade/{id:int}", (int id, FrameStore frame) =>
        {
            lock (frame)
            {
                var node = MenuAdminStore.All(frame.Menus).FirstOrDefault(n => n.MenuNodeID == id);
                if (node is null)
                    return Results.NotFound($"No menu node {id}.");
                foreach (var child in MenuAdminStore.All(node.ChildNodes))
                {
                    child.CustomerGroups = new(node.CustomerGroups);
                    child.CustomerTypes = new(node.CustomerTypes);
                    child.SalesOrgs = new(node.SalesOrgs);
                    child.MenuUserTypes = new(node.MenuUserTypes);
                }
                return Results.Ok();
            }
        });

        MapLookup(admin, "/api/SalesOrg", "/api/SalesOrg", c => c.SalesOrgs, x => x.ID, (x, id) => x.ID = id);
        MapLookup(admin, "/api/CustGrp", "/api/CustGrp", c => c.CustomerGroups, x => x.ID, (x, id) => x.ID = id);
        MapLookup(admin, "/api/CustType", "/api/CustType", c => c.CustomerTypes, x => x.ID, (x, id) => x.ID = id);
        MapLookup(admin, "/api/MenuUserTypes", "/api/MenuUserType", c => c.MenuUserTypes, x => x.ID, (x, id) => x.ID = id);

        admin.MapGet("/api/PermissionPresets", (MenuAdminStore store) => Results.Ok(store.PermissionPresets));
        admin.MapPut("/api/PermissionPreset", (PermissionPreset preset, MenuAdminStore store) =>
        {
            lock (store)
            {
                if (preset.Id <= 0 || store.PermissionPresets.RemoveAll(p => p.Id == preset.Id) == 0)
                    preset.Id = store.PermissionPresets.Select(p => p.Id).DefaultIfEmpty().Max() + 1;
                store.PermissionPresets.Add(preset);
                return Results.Ok(preset);
            }
        });
        admin.MapDelete("/api/PermissionPreset/{id:int}", (int id, MenuAdminStore store) =>
        {
            lock (store)
                return store.PermissionPresets.RemoveAll(p => p.Id == id) > 0 ? Results.Ok() : Results.NotFound();
        });
    }

    private static void Stamp(MenuNode node, HttpContext context)
    {
        node.LastEdited = DateTime.Now;
        node.LastEditedBy = context.CurrentUser()?.Name ?? node.LastEditedBy;
    }

    /// <summary>A lookup list: GET lists it; POST saves an existing row by ID; PUT adds a row under the next ID.</summary>
    private static void MapLookup<T>(RouteGroupBuilder group, string listPath, string itemPath, Func<CoreStore, List<T>> list, Func<T, int> id, Action<T, int> setId)
    {
        group.MapGet(listPath, (CoreStore core) => Results.Ok(list(core)));
        group.MapPost(itemPath, (T item, CoreStore core) =>
        {
            lock (core)
            {
                var rows = list(core);
                var index = rows.FindIndex(r => id(r) == id(item));
                if (index < 0)
                    return Results.NotFound($"No row {id(item)}.");
                rows[index] = item;
                return Results.Ok(item);
            }
        });
        group.MapPut(itemPath, (T item, CoreStore core) =>
        {
            lock (core)
            {
                var rows = list(core);
                setId(item, rows.Select(id).DefaultIfEmpty().Max() + 1);
                rows.Add(item);
                return Results.Ok(item);
            }
        });
    }
}
