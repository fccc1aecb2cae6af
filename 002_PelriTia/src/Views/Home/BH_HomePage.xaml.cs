/*
 * Builds the home page from its markup and binds it to the supplied view model.
 */
namespace PelriTia.Views.Home
{
    public partial class BH_HomePage
    {
        public BH_HomePage(HomeViewModel vm)
        {
            InitializeComponent();
            // Set after the markup loads, so its bindings resolve against this view model.
            BindingContext = vm;
        }
    }
}
