// Stand-in for Blazored.Modal's ModalResult: how a modal was closed, and the data it handed back.
namespace Blazored.Modal.Services;

public class ModalResult
{
    private ModalResult(object? data, bool cancelled)
    {
        Data = data;
        Cancelled = cancelled;
    }

    public object? Data { get; }
    public bool Cancelled { get; }
    public bool Confirmed => !Cancelled;

    public static ModalResult Ok() => new(null, false);
    public static ModalResult Ok<T>(T data) => new(data, false);
    internal static ModalResult Cancel(object? data = null) => new(data, true);
}
