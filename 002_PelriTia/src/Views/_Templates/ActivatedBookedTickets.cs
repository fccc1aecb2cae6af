/*
 * A reusable MAUI content view that exposes one async command as a bindable property, so a hosting
 * page can bind that command into the view.
 */
using Microsoft.Maui.Controls;
using CommunityToolkit.Mvvm.Input;

namespace PelriTia.Views._Templates
{
	public partial class ActivatedBookedTickets : ContentView
	{
		public global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand ActivatedTicketCommand
		{
			get => (global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand)GetValue(ActivatedTicketCommandProperty);
			set => SetValue(ActivatedTicketCommandProperty, value);
		}
		/// <summary>
		/// The default is null, so the command stays unset until a binding or setter supplies one.
		/// </summary>
		public static readonly BindableProperty ActivatedTicketCommandProperty = BindableProperty.Create(nameof(ActivatedTicketCommand), typeof(IAsyncRelayCommand), typeof(ActivatedBookedTickets), default(IAsyncRelayCommand));
		public ActivatedBookedTickets()
		{
			// Builds the view's markup-defined content.
			InitializeComponent();
		}
	}
}
