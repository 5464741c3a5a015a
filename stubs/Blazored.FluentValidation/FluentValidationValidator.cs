// Stand-in for Blazored.FluentValidation's FluentValidationValidator: inside an EditForm it runs
// the FluentValidation validator that the model's assembly holds for the model's type, on submit
// and whenever a field changes, and writes the failures to the form's validation messages. The
// messages belong to the form's EditContext: they stay when the validator is disposed (a form hidden
// while it is checked), and a validator that attaches to the same EditContext again uses its one store.
using System.Collections.Concurrent;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Blazored.FluentValidation;

public class FluentValidationValidator : ComponentBase, IDisposable
{
    private static readonly ConcurrentDictionary<Type, Type?> ValidatorTypes = new();
    private static readonly object MessagesKey = new();

    private EditContext? _editContext;
    private ValidationMessageStore? _messages;
    private IValidator? _validator;

    [CascadingParameter] private EditContext? CurrentEditContext { get; set; }

    protected override void OnParametersSet()
    {
        if (CurrentEditContext == _editContext)
        {
            return;
        }
        if (CurrentEditContext is null)
        {
            throw new InvalidOperationException($"{nameof(FluentValidationValidator)} must be placed inside an EditForm.");
        }
        Detach();
        _editContext = CurrentEditContext;
        _messages = _editContext.Properties.TryGetValue(MessagesKey, out var messages)
            ? (ValidationMessageStore)messages
            : (ValidationMessageStore)(_editContext.Properties[MessagesKey] = new ValidationMessageStore(_editContext));
        _validator = CreateValidator(_editContext.Model.GetType());
        _editContext.OnValidationRequested += OnValidationRequested;
        _editContext.OnFieldChanged += OnFieldChanged;
    }

    /// <summary>
    /// The first concrete validator for the model type in the model's assembly, or null when it has
    /// none (the form then validates clean).
    /// </summary>
    private static IValidator? CreateValidator(Type modelType)
    {
        var validatorType = ValidatorTypes.GetOrAdd(modelType, type =>
        {
            var wanted = typeof(IValidator<>).MakeGenericType(type);
            return type.Assembly.GetTypes().FirstOrDefault(t =>
                !t.IsAbstract && !t.IsGenericTypeDefinition && wanted.IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null);
        });
        return validatorType is null ? null : (IValidator)Activator.CreateInstance(validatorType)!;
    }

    private void OnValidationRequested(object? sender, ValidationRequestedEventArgs e)
    {
        _messages!.Clear();
        foreach (var (field, message) in Validate())
        {
            _messages.Add(field, message);
        }
        _editContext!.NotifyValidationStateChanged();
    }

    private void OnFieldChanged(object? sender, FieldChangedEventArgs e)
    {
        _messages!.Clear(e.FieldIdentifier);
        foreach (var (field, message) in Validate().Where(x => x.Field.Equals(e.FieldIdentifier)))
        {
            _messages.Add(field, message);
        }
        _editContext!.NotifyValidationStateChanged();
    }

    private IEnumerable<(FieldIdentifier Field, string Message)> Validate()
    {
        if (_validator is null)
        {
            return [];
        }
        var model = _editContext!.Model;
        var result = _validator.Validate(new ValidationContext<object>(model));
        return result.Errors.Select(error => (new FieldIdentifier(model, error.PropertyName), error.ErrorMessage)).ToList();
    }

    private void Detach()
    {
        if (_editContext != null)
        {
            _editContext.OnValidationRequested -= OnValidationRequested;
            _editContext.OnFieldChanged -= OnFieldChanged;
        }
    }

    public void Dispose() => Detach();
}
