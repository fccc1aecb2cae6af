/*
 * Keeps a bindable grid width that switches between a full-width and a half-width value; each size
 * allocation resets it to half width, and the toggle button flips it.
 */
namespace PelriTia.Views.Region;

public partial class RegionPage : ContentPage
{
	public static readonly BindableProperty GridWidthProperty = BindableProperty.Create(nameof(GridWidth), typeof(double), typeof(RegionPage));

	private double OneColumnGridWidth => Width - 16; // main content width
	/// <summary>
	/// With Width 400 this gives (400 - 48) / 2 = 176.
	/// </summary>
	private double TwoColumnGridWidth => (Width - 48) / 2 ; // main content width divided by 2
	public double GridWidth // the width for the CollectionView grid layout
	{
		get => (double)GetValue(GridWidthProperty);
		set => SetValue(GridWidthProperty, value);
	}

	public RegionPage(RegionViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
	}

	protected override void OnSizeAllocated(double width, double height)
	{
		base.OnSizeAllocated(width, height);
		GridWidth = TwoColumnGridWidth;
	}

	private void ToggleGridLayout_Clicked(object sender, EventArgs e)
	{
		// A width below the full-width value means half width is active, so switch to full width.
		if (GridWidth < OneColumnGridWidth)
		{
			GridWidth = OneColumnGridWidth;
		}
		else
		{
			GridWidth = TwoColumnGridWidth;
		}
	}
}
