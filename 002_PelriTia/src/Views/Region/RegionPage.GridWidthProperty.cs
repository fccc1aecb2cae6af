/*
 * Exposes GridWidth as a bindable double, with the property reading and writing the registered
 * BindableProperty so bindings and code share one stored value.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using PelriTia;
using PelriTia.ViewModels;

namespace PelriTia.Views.Region;
public partial class RegionPage : ContentPage
{
    #region Properties
    public double GridWidth
    {
        get => (double)GetValue(GridWidthProperty);
        set => SetValue(GridWidthProperty, value);
    }

    /// <summary>
    /// Bindings default to TwoWay, so values set on the page flow back to the bound source.
    /// </summary>
    public static readonly BindableProperty GridWidthProperty = BindableProperty.Create(propertyName: nameof(GridWidth), returnType: typeof(double), declaringType: typeof(RegionPage), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
    #endregion

}
