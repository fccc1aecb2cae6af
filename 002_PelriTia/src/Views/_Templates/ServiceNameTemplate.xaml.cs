/*
 * A content view that exposes a one-way bindable string property for its XAML markup to display.
 */
namespace PelriTia.Views._Templates;

public partial class ServiceNameTemplate : global::Microsoft.Maui.Controls.ContentView
{
	/// <summary>
	/// Name reads as an empty string, not null, until something assigns it.
	/// </summary>
	public static readonly global::Microsoft.Maui.Controls.BindableProperty NameProperty =
		global::Microsoft.Maui.Controls.BindableProperty.Create(
			nameof(Name),
			typeof(string),
			typeof(ServiceNameTemplate),
			string.Empty,
			global::Microsoft.Maui.Controls.BindingMode.OneWay);

	public string Name
	{
		get => (string)GetValue(NameProperty);
		set => SetValue(NameProperty, value);
	}

	public ServiceNameTemplate()
	{
		// Loads the view's XAML markup.
		InitializeComponent();
	}
}
