using Microsoft.Maui.Controls.Xaml;
using PelriTia.ViewModels;

namespace PelriTia.Views.Region {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RegionPage : ContentPage {

		//=================================================================================================
		#region Core

		public RegionPage(int? OrgID = null, int? ProductTypeID = null) {

			//. Parameters
			this.OrgID = OrgID;
			this.ProductTypeID = ProductTypeID;

			//. UI
			this.BindingContext = this._ViewModel = new ViewModels.RegionVM(ProductTypeID, OrgID);
			// Controls exist only after this call, and the BindingContext is already set for the
			// bindings.
			this.InitializeComponent();
			this.SetUI();

			//. Initial values
			this.UICurrencyID.ItemsSource = (from Item in ExchangeRatesHelper.Current.CurrencyList where ((ExchangeRatesHelper.CurrencyListItem)Item).ExchangeRateTo != null select ((ExchangeRatesHelper.CurrencyListItem)Item).ID as Object).ToList();
			// Only currencies with an ExchangeRateTo are listed. A missing CurrencyID reads as 0,
			// and any ID not in the list gives index -1, which leaves nothing selected.
			this.UICurrencyID.SelectedIndex = this.UICurrencyID.ItemsSource.Cast<int>().ToList().IndexOf(this._ViewModel.CurrencyID.GetValueOrDefault());
			this._Languages = DataHelper.GetLanguages;
			// With a single language there is nothing to choose, so the picker is hidden and gets
			// no items.
			if (this._Languages.Count == 1) {
				this.UILanguageID.IsVisible = false;
			} else {
				this.UILanguageID.ItemsSource = (from Item in this._Languages select ((LanguagesHelper.LanguageItem)Item).Name as Object).ToList();
				this.UILanguageID.SelectedIndex = this.UILanguageID.ItemsSource.Cast<string>().ToList().IndexOf(this._ViewModel.LanguageCode);
			}

			//. Observer
			SettingsHelper.CurrentSettings.CurrencyIDChanged = this._CurrencyIDChanged;
			// Plain assignment replaces any earlier handler, so the most recently built page
			// receives these changes.
			SettingsHelper.CurrentSettings.LanguageIDChanged = this._LanguageIDChanged;
			SettingsHelper.CurrentSettings.CitiesChanged = this._CitiesChanged;
			SettingsHelper.CurrentSettings.PaymentGetewaysChanged = this._PaymentGetewaysChanged;
		}

		#endregion
		//=================================================================================================

		//=================================================================================================
		#region Templates

		private DataTemplate CreateLoadingTemplate() {
			return new DataTemplate(() => {

				//. Container sized by the page's grid width
				var Container = new Grid { Margin = new Thickness(4) };
				Container.SetBinding(VisualElement.HeightRequestProperty, new Binding(nameof(this.GridWidth), source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(RegionPage))));
				// Width and height both follow GridWidth, so the tile stays square. The value
				// comes from the enclosing RegionPage, so the tile is only sized when it is used
				// inside this page.
				Container.SetBinding(VisualElement.WidthRequestProperty, new Binding(nameof(this.GridWidth), source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(RegionPage))));

				//. Tile fading with its item
				var Tile = new Border();
				// The item itself sets Opacity, so loading items must be numbers from 0 to 1.
				Tile.SetBinding(VisualElement.OpacityProperty, new Binding("."));

				//. Content
				var Content = new Grid();
				Content.Children.Add(new Image {
					Source = ImageSource.FromFile("bg_map"),
					Aspect = Aspect.AspectFill
				});
				// The label is added after the image so the text draws on top of the map.
				Content.Children.Add(new Label {
					Text = "Loading...",
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center,
					StyleClass = new List<string> { "Muted" }
				});

				Tile.Content = Content;
				Container.Children.Add(Tile);
				return Container;
			});
		}

		#endregion
		//=================================================================================================

	}
}
