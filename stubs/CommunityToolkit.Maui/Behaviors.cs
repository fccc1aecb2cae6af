// Stands in for CommunityToolkit.Maui: EventToCommandBehavior, the validation behaviors and IconTintColorBehavior.
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace CommunityToolkit.Maui.Behaviors;

/// <summary>Runs Command when the attached element raises the event named EventName.</summary>
public class EventToCommandBehavior : Behavior<VisualElement>
{
	public static readonly BindableProperty CommandProperty =
		BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

	public static readonly BindableProperty CommandParameterProperty =
		BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

	static readonly MethodInfo onEventMethod =
		typeof(EventToCommandBehavior).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance)!;

	EventInfo? eventInfo;
	Delegate? handler;

	public string? EventName { get; set; }

	public ICommand? Command
	{
		get => (ICommand?)GetValue(CommandProperty);
		set => SetValue(CommandProperty, value);
	}

	/// <summary>Passed to Command; when it is not set, the event's arguments are passed instead.</summary>
	public object? CommandParameter
	{
		get => GetValue(CommandParameterProperty);
		set => SetValue(CommandParameterProperty, value);
	}

	protected override void OnAttachedTo(VisualElement bindable)
	{
		base.OnAttachedTo(bindable);
		eventInfo = bindable.GetType().GetRuntimeEvent(EventName ?? string.Empty)
			?? throw new ArgumentException($"{bindable.GetType().Name} has no event named '{EventName}'.");
		handler = Delegate.CreateDelegate(eventInfo.EventHandlerType!, this, onEventMethod);
		eventInfo.AddEventHandler(bindable, handler);
	}

	protected override void OnDetachingFrom(VisualElement bindable)
	{
		eventInfo?.RemoveEventHandler(bindable, handler);
		eventInfo = null;
		handler = null;
		base.OnDetachingFrom(bindable);
	}

	void OnEvent(object? sender, object? eventArgs)
	{
		var parameter = CommandParameter ?? eventArgs;
		try
		{
			if (Command?.CanExecute(parameter) is true)
				Command.Execute(parameter);
		}
		catch (Exception ex) when (Options.ShouldSuppressExceptionsInBehaviors)
		{
			System.Diagnostics.Trace.WriteLine(ex);
		}
	}
}

[Flags]
public enum ValidationFlags
{
	ValidateOnUnfocusing = 1,
	ValidateOnValueChanged = 2
}

/// <summary>
/// Checks the text of the input it is attached to when the text changes or the input loses focus,
/// as Flags says, and shows the outcome in IsValid and IsNotValid. Until the first check it is valid.
/// </summary>
public abstract class ValidationBehavior : Behavior<InputView>
{
	public static readonly BindableProperty FlagsProperty =
		BindableProperty.Create(nameof(Flags), typeof(ValidationFlags), typeof(ValidationBehavior), ValidationFlags.ValidateOnUnfocusing);

	InputView? view;
	bool isValid = true;

	public ValidationFlags Flags
	{
		get => (ValidationFlags)GetValue(FlagsProperty);
		set => SetValue(FlagsProperty, value);
	}

	public bool IsValid
	{
		get => isValid;
		private set
		{
			if (isValid == value)
				return;
			isValid = value;
			OnPropertyChanged();
			OnPropertyChanged(nameof(IsNotValid));
		}
	}

	public bool IsNotValid => !IsValid;

	private protected abstract bool Validate(string text);

	/// <summary>Checks again when something the check compares against changes.</summary>
	private protected void OnValueChanged()
	{
		if (view is not null && Flags.HasFlag(ValidationFlags.ValidateOnValueChanged))
			IsValid = Validate(view.Text ?? string.Empty);
	}

	protected override void OnAttachedTo(InputView bindable)
	{
		base.OnAttachedTo(bindable);
		view = bindable;
		bindable.TextChanged += OnTextChanged;
		bindable.Unfocused += OnUnfocused;
	}

	protected override void OnDetachingFrom(InputView bindable)
	{
		bindable.TextChanged -= OnTextChanged;
		bindable.Unfocused -= OnUnfocused;
		view = null;
		base.OnDetachingFrom(bindable);
	}

	void OnTextChanged(object? sender, TextChangedEventArgs e) => OnValueChanged();

	void OnUnfocused(object? sender, FocusEventArgs e)
	{
		if (Flags.HasFlag(ValidationFlags.ValidateOnUnfocusing))
			IsValid = Validate(view?.Text ?? string.Empty);
	}
}

/// <summary>Valid when the text is between MinimumLength and MaximumLength long and matches RegexPattern.</summary>
public class TextValidationBehavior : ValidationBehavior
{
	public int MinimumLength { get; set; }

	public int MaximumLength { get; set; } = int.MaxValue;

	public string? RegexPattern { get; set; }

	private protected override bool Validate(string text)
		=> text.Length >= MinimumLength && text.Length <= MaximumLength
			&& (RegexPattern is null || Regex.IsMatch(text, RegexPattern));
}

/// <summary>Valid when the text is an e-mail address.</summary>
public class EmailValidationBehavior : TextValidationBehavior
{
	public EmailValidationBehavior() => RegexPattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
}

/// <summary>Valid when the text matches RegexPattern, which tells the characters allowed.</summary>
public class CharactersValidationBehavior : TextValidationBehavior
{
}

/// <summary>Valid when the text equals RequiredString.</summary>
public class RequiredStringValidationBehavior : ValidationBehavior
{
	public static readonly BindableProperty RequiredStringProperty =
		BindableProperty.Create(nameof(RequiredString), typeof(string), typeof(RequiredStringValidationBehavior),
			propertyChanged: (bindable, _, _) => ((RequiredStringValidationBehavior)bindable).OnValueChanged());

	public string? RequiredString
	{
		get => (string?)GetValue(RequiredStringProperty);
		set => SetValue(RequiredStringProperty, value);
	}

	private protected override bool Validate(string text) => text == (RequiredString ?? string.Empty);
}

/// <summary>Valid when the text is a number from MinimumValue to MaximumValue with at most MaximumDecimalPlaces decimals.</summary>
public class NumericValidationBehavior : ValidationBehavior
{
	public double MinimumValue { get; set; } = double.NegativeInfinity;

	public double MaximumValue { get; set; } = double.PositiveInfinity;

	public int MaximumDecimalPlaces { get; set; } = int.MaxValue;

	private protected override bool Validate(string text)
	{
		text = text.Trim();
		if (!double.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out var value))
			return false;
		var separator = text.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal);
		var decimals = separator < 0 ? 0 : text.Length - separator - CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.Length;
		return value >= MinimumValue && value <= MaximumValue && decimals <= MaximumDecimalPlaces;
	}
}

/// <summary>Holds the colour an icon is tinted with; without a screen there is nothing to draw.</summary>
public class IconTintColorBehavior : Behavior<View>
{
	public Color? TintColor { get; set; }
}
