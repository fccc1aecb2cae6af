/*
 * Builds the subscriptions page from its XAML and binds it to the supplied view model.
 */
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui.Controls.Xaml;
using PelriTia.Converters;
using PelriTia.Resources.StringResources;

namespace PelriTia.Views.Notifications;

public partial class SubscriptionsPage : ContentPage
{
    #region page init
    public SubscriptionsPage(SubscriptionsViewModel vm)
    {
        InitializeComponent();
        // Child elements inherit this context, so XAML bindings resolve against the view model.
        BindingContext = vm;
    }
    #endregion
}
