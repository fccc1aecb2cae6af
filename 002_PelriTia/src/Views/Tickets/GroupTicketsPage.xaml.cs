/*
 * Page whose XAML bindings resolve against the view model passed to its constructor.
 */
using PelriTia.ViewModels;


namespace PelriTia.Views.Tickets;

public partial class GroupTicketsPage : ContentPage
{
    public GroupTicketsPage(GroupTicketsViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;
    }   
}
