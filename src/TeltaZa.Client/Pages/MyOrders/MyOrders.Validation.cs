/*
 * Adds custom SearchForm validation to an enclosing EditForm. On initialization it attaches a
 * message store to the cascaded EditContext, clearing the store on each validation request and
 * clearing a field's messages when that field changes. Validate checks the dates against the
 * chosen period, stores any errors and notifies the form; DisplayErrorsFor renders one field's
 * messages as red HTML.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace TeltaZa.Client.Pages.MyOrders;

public class SearchFormValidation : ComponentBase
{
    private readonly string _thisName = nameof(SearchFormValidation);
    [CascadingParameter]
    private EditContext CurrentEditContext { get; set; }
    // A place to store the error messages
    private ValidationMessageStore messageStore;

    // Hook into the validation system
    protected override void OnInitialized()
    {
        // Fails fast outside an EditForm, since the store and both event hooks need the cascaded
        // context.
        if (CurrentEditContext == null)
            throw new InvalidOperationException($"{_thisName} requires a cascading " +
                $"parameter of type {nameof(EditContext)}. For example, you can use " +
                $"{_thisName} inside an {nameof(EditForm)}.");

        messageStore = new ValidationMessageStore(CurrentEditContext);

        CurrentEditContext.OnValidationRequested += (s, e) =>
          messageStore?.Clear();

        // Editing a field removes only that field's messages, so errors on other fields stay until
        // the next validation.
        CurrentEditContext.OnFieldChanged += (s, e) =>
            messageStore.Clear(e.FieldIdentifier);
    }


    public MarkupString DisplayErrorsFor(string AttributeName)
    {
        if (CurrentEditContext == null || messageStore == null) return new MarkupString(string.Empty);
        var html = string.Empty;
        var fieldIdentifier = CurrentEditContext.Field(AttributeName);

        // Each message becomes one red div; a field with no messages yields empty markup.
        foreach(var message in messageStore[fieldIdentifier])
        {
            html += $"<div style=\"color:red;\">{message}</div>";
        }

        return new MarkupString(html);
    }

    public bool Validate(SearchForm Form)
    {
        ClearErrors();
        var errors = new Dictionary<string, List<string>>();

        var startErrors = new List<string>();
        var endErrors = new List<string>();

        if(Form.SearchPeriod == TeltaZa.Shared.Models.Orders.SearchPeriod.BetweenEntryDates)
        {
            if (!Form.StartDate.HasValue) startErrors.Add("A starting date is required.");
            if (!Form.EndDate.HasValue) endErrors.Add("A ending date is required.");

            // A comparison of nullable dates is false when either is missing, so this runs only
            // when both are set; for example, 5 March to 1 March flags both fields.
            if(Form.StartDate > Form.EndDate)
            {
                startErrors.Add("The starting date must be before the ending date.");
                endErrors.Add("The ending date must be after the starting date.");
            }
        }
        else if (Form.SearchPeriod == TeltaZa.Shared.Models.Orders.SearchPeriod.OnEntryDate)
        {
            if (!Form.StartDate.HasValue) startErrors.Add("A date is required.");
        }

        

        // Periods other than the two date-based ones need no dates, so they pass with both lists
        // empty.
        if (!startErrors.Any() && !endErrors.Any()) return true;

        // Both keys are added even when one list is empty, which adds no messages for that field.
        errors.Add(nameof(Form.StartDate), startErrors);
        errors.Add(nameof(Form.EndDate), endErrors);

        DisplayErrors(errors);
        return false;
    }


    public void DisplayErrors(Dictionary<string, List<string>> errors)
    {
        if (CurrentEditContext != null)
        {
            foreach (var err in errors)
                messageStore?.Add(CurrentEditContext.Field(err.Key), err.Value);

            CurrentEditContext.NotifyValidationStateChanged();
        }
    }
    public void ClearErrors()
    {
        messageStore?.Clear();
        CurrentEditContext?.NotifyValidationStateChanged();

    }
}
