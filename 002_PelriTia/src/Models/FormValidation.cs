/*
 * Base for the form models that revalidates every property on any change, so rules that depend on
 * other properties stay current. It offers a bool check and a throwing check, and it adds an
 * attribute that requires a property to equal another named property.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;

namespace PelriTia.Models;

public class FormValidation : ObservableValidator
{
    public bool Validate()
    {
        ValidateAllProperties();
        return !HasErrors;
    }

    public void ValidateOrThrow()
    {
        ValidateAllProperties();
        if (HasErrors)
        {
            // An empty property name asks for the errors of every property. Their messages are
            // joined with "; " into one exception message.
            var errors = GetErrors(string.Empty).Cast<ValidationResult>();
            throw new ValidationException(string.Join("; ", errors.Select(e => e.ErrorMessage)));
        }
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // Validate all properties whenever any property changes
        ValidateAllProperties();
    }
}

// Custom validation attribute that accepts the name of another property for comparison
public class CompareWithAttribute : ValidationAttribute
{
    private readonly string _comparisonProperty;

    public CompareWithAttribute(string comparisonProperty)
    {
        _comparisonProperty = comparisonProperty;
    }

    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        // Retrieve the property to compare to using reflection
        var property = validationContext.ObjectType.GetProperty(_comparisonProperty);

        if (property == null)
        {
            return new ValidationResult("Unknown property: " + _comparisonProperty);
        }

        var comparisonValue = property.GetValue(validationContext.ObjectInstance);

        // Compare the values
        if (!Equals(value, comparisonValue))
        {
            return new ValidationResult(ErrorMessage ?? $"{validationContext.DisplayName} does not match {_comparisonProperty}.");
        }

        return ValidationResult.Success;
    }
}
