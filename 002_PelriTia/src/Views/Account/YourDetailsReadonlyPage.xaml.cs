/*
 * Displays account details read-only, with the page's XAML bindings reading from the supplied view
 * model.
 */
namespace PelriTia.Views.Account;

public partial class YourDetailsReadonlyPage : ContentPage
{
	public YourDetailsReadonlyPage(AccountViewModel vm )
	{
		InitializeComponent();
        // Bindings declared in the page's XAML resolve against this view model.
        BindingContext = vm;
    }
}
