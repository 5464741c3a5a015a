// Stand-in for Blazored.Modal's IModalService: opens a component in a modal dialog. Several can
// be open at once; each is drawn by the CascadingBlazoredModal that cascades this service.
using Microsoft.AspNetCore.Components;

namespace Blazored.Modal.Services;

public interface IModalService
{
    IModalReference Show<T>(string title) where T : IComponent;
    IModalReference Show<T>(string title, ModalOptions options) where T : IComponent;
    IModalReference Show<T>(string title, ModalParameters parameters, ModalOptions options) where T : IComponent;
}

public interface IModalReference
{
    /// <summary>Completes when the modal is closed or cancelled.</summary>
    Task<ModalResult> Result { get; }
}

internal sealed class ModalReference : IModalReference
{
    private readonly TaskCompletionSource<ModalResult> _result = new();

    public ModalReference(ModalService service, Type componentType, string title, ModalParameters parameters, ModalOptions options)
    {
        Service = service;
        ComponentType = componentType;
        Title = title;
        Parameters = parameters;
        Options = options;
    }

    public ModalService Service { get; }
    public Type ComponentType { get; }
    public string Title { get; }
    public ModalParameters Parameters { get; }
    public ModalOptions Options { get; }
    public Task<ModalResult> Result => _result.Task;

    public void Complete(ModalResult result) => _result.TrySetResult(result);
}

internal sealed class ModalService : IModalService
{
    /// <summary>The open modals, oldest first; the last one is drawn on top.</summary>
    public List<ModalReference> OpenModals { get; } = new();

    public event Action? Changed;

    public IModalReference Show<T>(string title) where T : IComponent
        => Show<T>(title, new ModalParameters(), new ModalOptions());

    public IModalReference Show<T>(string title, ModalOptions options) where T : IComponent
        => Show<T>(title, new ModalParameters(), options);

    public IModalReference Show<T>(string title, ModalParameters parameters, ModalOptions options) where T : IComponent
    {
        var reference = new ModalReference(this, typeof(T), title, parameters ?? new(), options ?? new());
        OpenModals.Add(reference);
        Changed?.Invoke();
        return reference;
    }

    public void Close(ModalReference reference, ModalResult result)
    {
        if (OpenModals.Remove(reference))
        {
            Changed?.Invoke();
        }
        reference.Complete(result);
    }
}
