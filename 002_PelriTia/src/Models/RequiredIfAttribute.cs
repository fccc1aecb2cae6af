/*
 * Two validation attributes. RequiredIf reads another property of the validated object by
 * reflection and, only when that value equals the configured one, rejects a missing or empty
 * value. ValidIf rejects any value that does not equal a fixed one.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;


namespace PelriTia.Models
{
    public class RequiredIfAttribute(string conditionalProperty, object conditionalValue, string? nameProperty = null) : ValidationAttribute
    {
        private readonly string _conditionalProperty = conditionalProperty;
        private readonly object _conditionalValue = conditionalValue;
        private readonly string? _nameProperty = nameProperty;

        protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
        {
            var property = validationContext.ObjectType.GetProperty(_conditionalProperty);

            // A misspelled property name gives a failed validation result, not an exception.
            if (property == null)
            {
                return new ValidationResult("Property '" + _conditionalProperty + "' not found.");
            }
            var conditionalValue = property.GetValue(validationContext.ObjectInstance);
            // Equals on boxed values needs the same type, so a condition of int 1 does not match a
            // long 1, and a null property value never makes the field required.
            if (conditionalValue != null && conditionalValue.Equals(_conditionalValue))
            {
                if (value != null)
                {
                    // Null and empty strings fail, while any other non-JsonElement value passes,
                    // so an int 0 or bool false counts as given. A JsonElement fails when it is
                    // null, undefined, an empty string, array or object, the number 0, or false;
                    // true passes.
                    if ((value as string is null || !string.IsNullOrEmpty(value as string)) && (value is not System.Text.Json.JsonElement element || (element.ValueKind != System.Text.Json.JsonValueKind.Null && element.ValueKind != System.Text.Json.JsonValueKind.Undefined && !(element.ValueKind == System.Text.Json.JsonValueKind.String && string.IsNullOrEmpty(element.GetString())) && !(element.ValueKind == System.Text.Json.JsonValueKind.Array && element.GetArrayLength() == 0) && !(element.ValueKind == System.Text.Json.JsonValueKind.Object && !element.EnumerateObject().Any()) && !(element.ValueKind == System.Text.Json.JsonValueKind.Number && element.GetDouble() == 0) && !(element.ValueKind == System.Text.Json.JsonValueKind.True && !element.GetBoolean()) && !(element.ValueKind == System.Text.Json.JsonValueKind.False && !element.GetBoolean()))))
                    {
                        return ValidationResult.Success!;
                    }
                }
                var nameProperty = _nameProperty == null ? null : validationContext.ObjectType.GetProperty(_nameProperty);
                // The message uses the current value of the property named by _nameProperty, or
                // that name itself when no such property exists: with Label holding Email it reads
                // Email is required.
                var nameValue = nameProperty?.GetValue(validationContext.ObjectInstance)?.ToString() ?? _nameProperty;

                return new ValidationResult(nameValue + " is required.");
            }

            return ValidationResult.Success!;
        }
    }
    public class ValidIfAttribute(object comparisonValue) : ValidationAttribute
    {
        private readonly object _comparisonValue = comparisonValue;

        protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
        {
            if (!object.Equals(value, _comparisonValue))
            {
                // object.Equals also handles nulls. ValidIf(true) on a bool Terms passes only when
                // it is true and otherwise reports Terms must be True., unless ErrorMessage is
                // set, which is returned as it stands.
                return new ValidationResult(ErrorMessage ?? $"{validationContext.DisplayName} must be {_comparisonValue}.");
            }
            return ValidationResult.Success!;
        }
    }

}
