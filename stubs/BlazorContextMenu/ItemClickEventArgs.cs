// Stand-in for BlazorContextMenu's ItemClickEventArgs and MenuRenderingContext.
namespace BlazorContextMenu;

public class ItemClickEventArgs
{
    internal ItemClickEventArgs(object? data) => Data = data;

    /// <summary>The Data of the ContextMenuTrigger that opened the menu.</summary>
    public object? Data { get; }
}

/// <summary>The context a ContextMenu's ChildContent is rendered with.</summary>
public class MenuRenderingContext
{
}
