/*
 * Builds the ticket-buying page and binds it to state loaded through a shared saver.
 */
using PelriTia.StateManagers;
using PelriTia.Views._Controls;

namespace PelriTia.Views.Tickets
{
	public partial class BuyTicketsPage : ContentPage
	{
        /// <summary>
        /// Static, so every instance of this page shares this one saver.
        /// </summary>
        private static LoadSaveState loadSaver = new LoadSaveState();


		public BuyTicketsPage()
		{
			InitializeComponent();
			BindingContext = ViewModel.LoadState(loadSaver);
		}
	}
}
