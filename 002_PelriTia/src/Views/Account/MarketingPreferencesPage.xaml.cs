/*
 * Loads the page's XAML layout and binds it to the supplied view model.
 */
namespace PelriTia.Views.Account;
public partial class MarketingPreferencesPage : ContentPage
{
	public MarketingPreferencesPage(MarketingPreferencesViewModel vm)
	{
		InitializeComponent();
        BindingContext = vm;
    }
}
