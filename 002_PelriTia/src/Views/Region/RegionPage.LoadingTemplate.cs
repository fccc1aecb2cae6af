/*
 * Builds the placeholder tile that `RegionPage` shows while content loads: a square cell with a
 * map background image and a centred muted "Loading..." label, whose opacity follows the bound
 * item.
 */
using Microsoft.Maui.Controls.Xaml;

namespace PelriTia.Views.Region {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RegionPage : ContentPage {

		//=================================================================================================
		#region Templates

		private DataTemplate CreateLoadingTemplate() {
			// The factory runs once for each templated item, so every placeholder gets its own
			// fresh element tree.
			return new DataTemplate(() => {

				//. Container sized by the page's grid width
				var Container = new Grid { Margin = new Thickness(4) };
				// Height and width both bind to the ancestor page's `GridWidth`, keeping the tile
				// square; `FindAncestor` resolves only once the tile sits inside a `RegionPage`.
				Container.SetBinding(VisualElement.HeightRequestProperty, new Binding(nameof(this.GridWidth), source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(RegionPage))));
				Container.SetBinding(VisualElement.WidthRequestProperty, new Binding(nameof(this.GridWidth), source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(RegionPage))));

				//. Tile fading with its item
				var Tile = new Border();
				// Path "." binds to the item itself, so each item must be a number usable as an
				// opacity.
				Tile.SetBinding(VisualElement.OpacityProperty, new Binding("."));

				//. Content
				var Content = new Grid();
				Content.Children.Add(new Image {
					Source = ImageSource.FromFile("bg_map"),
					Aspect = Aspect.AspectFill
				});
				// Added after the image, so the label is drawn on top of it.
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
