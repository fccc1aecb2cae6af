namespace PelriTia.Views.Tickets;
public partial class ETicketPage : ContentPage
{
	/// <summary>
	/// Static, so all passenger rows share this one template; each row reads "{PassengerTypeName}:
	/// {FirstName} {LastName}" from its own item.
	/// </summary>
	static readonly DataTemplate PassengerNameTemplate = new(() =>
	{
		var formattedText = new FormattedString();

		var typeSpan = new Span { FontAttributes = FontAttributes.Bold };
		typeSpan.SetBinding(Span.TextProperty, new Binding("PassengerTypeName", stringFormat: "{0}:"));
		formattedText.Spans.Add(typeSpan);

		formattedText.Spans.Add(new Span { Text = " " });

		var firstNameSpan = new Span();
		firstNameSpan.SetBinding(Span.TextProperty, new Binding("FirstName"));
		formattedText.Spans.Add(firstNameSpan);

		formattedText.Spans.Add(new Span { Text = " " });

		var lastNameSpan = new Span();
		lastNameSpan.SetBinding(Span.TextProperty, new Binding("LastName"));
		formattedText.Spans.Add(lastNameSpan);

		return new Label
		{
			LineBreakMode = LineBreakMode.WordWrap,
			FormattedText = formattedText
		};
	});
}
