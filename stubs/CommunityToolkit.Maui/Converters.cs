// Stands in for CommunityToolkit.Maui: the converters the app uses, as resources and as markup extensions.
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;

namespace CommunityToolkit.Maui.Converters;

/// <summary>A one-way converter that XAML can also use as a markup extension, {toolkit:X}.</summary>
public abstract class BaseConverter : IValueConverter, IMarkupExtension
{
	public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
	{
		try
		{
			return ConvertFrom(value, parameter);
		}
		catch (Exception ex) when (Options.ShouldSuppressExceptionsInConverters)
		{
			System.Diagnostics.Trace.WriteLine(ex);
			// A suppressed failure gives BindableProperty.UnsetValue in this stub, unlike the
			// toolkit, which returns the converter's DefaultConvertReturnValue.
			return BindableProperty.UnsetValue;
		}
	}

	public virtual object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		=> throw new NotSupportedException($"{GetType().Name} converts one way only.");

	public object ProvideValue(IServiceProvider serviceProvider) => this;

	private protected abstract object? ConvertFrom(object? value, object? parameter);
}

public class InvertedBoolConverter : BaseConverter
{
	public override object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		=> ConvertFrom(value, parameter);

	private protected override object? ConvertFrom(object? value, object? parameter)
		=> value is bool b ? !b : throw new ArgumentException("Value must be a bool.", nameof(value));
}

public class IsNullConverter : BaseConverter
{
	private protected override object? ConvertFrom(object? value, object? parameter) => value is null;
}

public class IsNotNullConverter : BaseConverter
{
	private protected override object? ConvertFrom(object? value, object? parameter) => value is not null;
}

public class IsListNotNullOrEmptyConverter : BaseConverter
{
	private protected override object? ConvertFrom(object? value, object? parameter)
		=> value is IEnumerable list && list.GetEnumerator().MoveNext();
}

public class IsStringNotNullOrEmptyConverter : BaseConverter
{
	private protected override object? ConvertFrom(object? value, object? parameter) => !string.IsNullOrEmpty(value as string);
}

/// <summary>Compares the value, as x, with a number: the parameter is x==n, x!=n, x&gt;n, x&lt;n, x&gt;=n or x&lt;=n.</summary>
public class MathExpressionConverter : BaseConverter
{
	/// <summary>
	/// This stub parses only a single comparison of x with a number, unlike the toolkit's
	/// converter, which evaluates whole arithmetic expressions.
	/// </summary>
	static readonly Regex comparison = new(@"^\s*x\s*(==|!=|>=|<=|>|<)\s*(-?\d+(?:\.\d+)?)\s*$");

	private protected override object? ConvertFrom(object? value, object? parameter)
	{
		var match = comparison.Match(parameter as string ?? string.Empty);
		if (!match.Success)
			throw new ArgumentException($"Cannot evaluate '{parameter}'.", nameof(parameter));
		var x = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
		var n = double.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
		return match.Groups[1].Value switch
		{
			"==" => x == n,
			"!=" => x != n,
			">=" => x >= n,
			"<=" => x <= n,
			">" => x > n,
			_ => x < n
		};
	}
}
