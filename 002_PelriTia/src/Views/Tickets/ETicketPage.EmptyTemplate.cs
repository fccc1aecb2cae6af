/*
 * Holds one shared data template that builds a muted "None" label, cut off at its end when too
 * long.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PelriTia;

namespace PelriTia.Views.Tickets;

public partial class ETicketPage : ContentPage
{
	/// <summary>
	/// Static, so all pages share one template, but each use of it builds a new Label.
	/// </summary>
	private static readonly DataTemplate EmptyTemplate = new DataTemplate(() => new Label
	{
		Text = "None",
		StyleClass = new List<string> { "Muted" },
		LineBreakMode = LineBreakMode.TailTruncation
	});
}
