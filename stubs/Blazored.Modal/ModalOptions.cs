// Stand-in for Blazored.Modal's ModalOptions: how one modal dialog is shown.
namespace Blazored.Modal;

public enum ModalSize
{
    Medium,
    Large,
    Custom
}

public class ModalOptions
{
    public ModalSize Size { get; set; } = ModalSize.Medium;
    /// <summary>The dialog's CSS class when Size is Custom.</summary>
    public string? SizeCustomClass { get; set; }
    public string? OverlayCustomClass { get; set; }
    public bool HideHeader { get; set; }
    public bool HideCloseButton { get; set; }
    /// <summary>When set, a click on the backdrop leaves the modal open.</summary>
    public bool DisableBackgroundCancel { get; set; }
    /// <summary>Accepted only; the stand-in keeps no focus trap.</summary>
    public bool ActivateFocusTrap { get; set; }
}
