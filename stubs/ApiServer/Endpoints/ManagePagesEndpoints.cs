// Stand-in backend, the administrator's page tools: the content pages, their layout containers
// (in display order; a new one goes to the end of its page) and the node lists with their nested
// nodes, all kept in the FrameStore. Administrators only.
using ApiServer.Store;
using TeltaZa.Shared.Authorization;
using TeltaZa.Shared.Models.DynamicPage;
using TeltaZa.Shared.Models.General;

namespace ApiServer.Endpoints;

public static class ManagePagesEndpoints
{
    public static void Map(WebApplication app)
    {
        var admin = app.MapGroup("").RequireAuthorization(PolicyType.IsAdmin);

        admin.MapGet("/api/pages", (FrameStore frame) => Ok(frame.Pages.OrderBy(p => p.PageId).ToList()));

        admin.MapPost("/api/pages", (Page page, FrameStore frame) =>
        {
            lock (frame)
            {
                page.PageId = frame.Pages.Select(p => p.PageId).DefaultIfEmpty().Max() + 1;
                page.ContainerList = new();
                frame.Pages.Add(page);
            }
            return Ok(page);
        });

        admin.MapGet("/api/PageItemContainer/{pageId:int}", (int pageId, FrameStore frame) =>
            frame.Pages.FirstOrDefault(p => p.PageId == pageId) is { } page
                ? Ok(ContainersOf(frame, page).ToList())
                : Results.NotFound(new ApiResponseResult<List<PageItemContainer>> { Message = $"No page {pageId}." }));

        // Replaces the container with the same Id, or adds a new one at the end of the page.
        admin.MapPost("/api/PageItemContainer", (int? pageId, PageItemContainer container, FrameStore frame) =>
        {
            lock (frame)
            {
                var index = frame.Containers.FindIndex(c => c.Id == container.Id);
                if (container.Id > 0 && index >= 0)
                {
                    frame.Containers[index] = container;
                    return Ok(container);
                }
                var page = frame.Pages.FirstOrDefault(p => p.PageId == pageId);
                if (page is null)
                    return Results.NotFound(new ApiResponseResult<PageItemContainer> { Message = $"No page {pageId}." });
                container.Id = frame.Containers.Select(c => c.Id).DefaultIfEmpty().Max() + 1;
                container.DisplayOrder = ContainersOf(frame, page).Select(c => c.DisplayOrder).DefaultIfEmpty().Max() + 1;
                frame.Containers.Add(container);
                page.ContainerList.Add(container.Id);
                return Ok(container);
            }
        });

        admin.MapDelete("/api/PageItemContainer/{id:int}", (int id, FrameStore frame) =>
        {
            lock (frame)
            {
                if (frame.Containers.RemoveAll(c => c.Id == id) == 0)
                    return Results.NotFound(new ApiResponse { Message = $"No container {id}." });
                frame.Pages.ForEach(p => p.ContainerList.Remove(id));
            }
            return Results.Ok(new ApiResponse { Success = true });
        });

        admin.MapGet("/api/pages/nodes", (FrameStore frame) => Ok(frame.NodeLists.OrderBy(n => n.DisplayOrder).ToList()));

        // A node's direct children, each with its own nested nodes.
        admin.MapGet("/api/pages/nodes/{id:int}", (int id, FrameStore frame) =>
            FindNode(frame, id) is { } node
                ? Ok(node.ChildNodes.OrderBy(n => n.DisplayOrder).ToList())
                : Results.NotFound(new ApiResponseResult<List<NodeList>> { Message = $"No node {id}." }));

        admin.MapGet("/api/pages/node/{id:int}", (int id, FrameStore frame) =>
            FindNode(frame, id) is { } node
                ? Ok(node)
                : Results.NotFound(new ApiResponseResult<NodeList> { Message = $"No node {id}." }));

        // Updates a node's own fields; its children stay as stored.
        admin.MapPost("/api/pages/nodes", (NodeList node, FrameStore frame) =>
        {
            lock (frame)
            {
                var stored = FindNode(frame, node.PageNodeID);
                if (stored is null)
                    return Results.NotFound(new ApiResponseResult<NodeList> { Message = $"No node {node.PageNodeID}." });
                node.ChildNodes = stored.ChildNodes;
                var siblings = Siblings(frame, stored)!;
                siblings[siblings.IndexOf(stored)] = node;
                return Ok(node);
            }
        });

        // Adds a node under its ParentNodeID, or a new top-level list when that is null.
        admin.MapPut("/api/pages/nodes", (NodeList node, FrameStore frame) =>
        {
            lock (frame)
            {
                var parent = node.ParentNodeID is { } parentId ? FindNode(frame, parentId) : null;
                if (node.ParentNodeID is not null && parent is null)
                    return Results.NotFound(new ApiResponseResult<NodeList> { Message = $"No node {node.ParentNodeID}." });
                node.PageNodeID = AllNodes(frame.NodeLists).Select(n => n.PageNodeID).DefaultIfEmpty().Max() + 1;
                node.ChildNodes = new List<NodeList>();
                (parent?.ChildNodes ?? frame.NodeLists).Add(node);
                return Ok(node);
            }
        });

        admin.MapDelete("/api/pages/nodes/{id:int}", (int id, FrameStore frame) =>
        {
            lock (frame)
            {
                var node = FindNode(frame, id);
                if (node is null)
                    return Results.NotFound(new ApiResponse { Message = $"No node {id}." });
                Siblings(frame, node)!.Remove(node);
            }
            return Results.Ok(new ApiResponse { Success = true });
        });
    }

    private static IResult Ok<T>(T result) => Results.Ok(new ApiResponseResult<T> { Success = true, Result = result });

    private static IEnumerable<PageItemContainer> ContainersOf(FrameStore frame, Page page) =>
        frame.Containers.Where(c => page.ContainerList.Contains(c.Id)).OrderBy(c => c.DisplayOrder);

    private static IEnumerable<NodeList> AllNodes(IEnumerable<NodeList> nodes) =>
        nodes.SelectMany(n => AllNodes(n.ChildNodes).Prepend(n));

    private static NodeList? FindNode(FrameStore frame, int id) => AllNodes(frame.NodeLists).FirstOrDefault(n => n.PageNodeID == id);

    /// <summary>The list that holds the node: its parent's children, or the top-level lists.</summary>
    private static IList<NodeList>? Siblings(FrameStore frame, NodeList node) =>
        frame.NodeLists.Contains(node) ? frame.NodeLists
            : AllNodes(frame.NodeLists).FirstOrDefault(n => n.ChildNodes.Contains(node))?.ChildNodes as IList<NodeList>;
}
