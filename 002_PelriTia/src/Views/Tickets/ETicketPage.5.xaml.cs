using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PelriTia;
using PelriTia.Updates;
using PelriTia.ViewModel.Tickets;

namespace PelriTia.Views.Tickets;

public partial class ETicketPage : ContentPage
{
	private static readonly DataTemplate EmptyTemplate = new DataTemplate(() => new Label
	{
		Text = "None",
		StyleClass = new List<string> { "Muted" },
		LineBreakMode = LineBreakMode.TailTruncation
	});

	public ETicketPage(ETicketViewModel _Model)
	{
		InitializeComponent(); 
		BindingContext = ViewModel = _Model;
	}


	protected override void OnNavigatedTo(NavigatedToEventArgs args)
	{
		base.OnNavigatedTo(args);
		if (ViewModel != null)
		{
			// Going back is allowed only while this page is showing.
			ViewModel.DisablePop = false;
		}
	}

	protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
	{
		base.OnNavigatedFrom(args);
		if(ViewModel != null)
		{
            // Leaving the page blocks going back again until this page is shown next time.
            ViewModel.DisablePop = true;
        }
	}
}
