using Bunit;
using Microsoft.AspNetCore.Components;

namespace TeltaZa.Tests.Client;

/// <summary>
/// Steps for page tests. A page renders again whenever the stand-in server answers, so a test
/// waits for the state an action needs, acts with <see cref="Act"/> (lookup and event together)
/// and waits for the state the action leads to with <see cref="Until"/>, never asserting at once
/// on what async work brings.
/// </summary>
public static class PageSteps
{
    /// <summary>Long enough for a loaded two-core machine.</summary>
    public static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

    /// <summary>Waits until the assertion holds, checking again after each render.</summary>
    public static void Until<T>(this IRenderedComponent<T> page, Action assertion) where T : IComponent =>
        page.WaitForAssertion(assertion, Wait);

    /// <summary>
    /// Looks the elements up and fires the events of the gesture on the renderer's thread, so that
    /// no render lands between the lookup and the event; while it throws (an element not there yet,
    /// a handler a render replaced) it is done again after the next render. Keep a gesture to what
    /// may be repeated: lookups and one event, or events that set a value.
    /// </summary>
    public static void Act<T>(this IRenderedComponent<T> page, Action gesture) where T : IComponent =>
        page.WaitForAssertion(() => page.InvokeAsync(gesture).GetAwaiter().GetResult(), Wait);

    /// <summary>
    /// <see cref="Act"/> for a gesture that hands back its handler's task (ClickAsync, SubmitAsync):
    /// awaiting the task waits for all the handler does, e.g. its save once the modal it opened closes.
    /// </summary>
    public static Task ActAsync<T>(this IRenderedComponent<T> page, Func<Task> gesture) where T : IComponent
    {
        Task? handler = null;
        page.Act(() => handler = gesture());
        return handler!;
    }
}
