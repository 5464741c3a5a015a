// Stand-in for BlazorInputMask's InputMask: a text input that applies its data-mask attribute as the
// user types. A mask such as "(000)000-0000" takes a digit for each 0 and writes the other
// characters itself; a mask written "/regex/" keeps a keystroke only while the text still matches.
// The bound value is the masked text.
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace BlazorInputMask;

public class InputMask : InputBase<string>
{
    private string? _shown;

    private string? Mask => AdditionalAttributes?.TryGetValue("data-mask", out var mask) == true ? mask?.ToString() : null;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "class", CssClass);
        builder.AddAttribute(3, "value", _shown ?? CurrentValueAsString);
        builder.AddAttribute(4, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInputAsync));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
    }

    private async Task OnInputAsync(ChangeEventArgs e)
    {
        var typed = e.Value?.ToString() ?? string.Empty;
        var masked = Apply(Mask, typed, CurrentValueAsString ?? string.Empty);
        if (masked != typed)
        {
            // The input shows what was typed; render that first so the masked text that follows
            // differs from the last render and is written back to the input.
            _shown = typed;
            StateHasChanged();
            await Task.Yield();
            _shown = null;
        }
        CurrentValueAsString = masked;
    }

    internal static string Apply(string? mask, string typed, string previous)
    {
        if (string.IsNullOrEmpty(mask))
        {
            return typed;
        }
        if (mask.Length > 1 && mask.StartsWith('/') && mask.EndsWith('/'))
        {
            return Regex.IsMatch(typed, mask[1..^1]) ? typed : previous;
        }

        var result = new StringBuilder();
        var next = 0;
        foreach (var m in mask)
        {
            if (next >= typed.Length)
            {
                break;
            }
            if (m == '0')
            {
                while (next < typed.Length && !char.IsDigit(typed[next]))
                {
                    next++;
                }
                if (next == typed.Length)
                {
                    break;
                }
                result.Append(typed[next++]);
            }
            else
            {
                result.Append(m);
                if (typed[next] == m)
                {
                    next++;
                }
            }
        }
        return result.ToString();
    }

    protected override bool TryParseValueFromString(string? value, out string result, out string validationErrorMessage)
    {
        result = value ?? string.Empty;
        validationErrorMessage = null!;
        return true;
    }
}
