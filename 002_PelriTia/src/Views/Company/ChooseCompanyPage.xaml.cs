using Microsoft.Maui.Controls;
using PelriTia.Models;

namespace PelriTia.Views.Company;

public partial class ChooseCompanyPage : ContentPage
{
    public ChooseCompanyPage(ChooseCompanyViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }

    /// <summary>
    /// Handler and SelectionChangedCommand both fire on each change; clearing SelectedItem
    /// re-raises this event with null, which the guard ignores, and lets the same company be tapped
    /// again.
    /// </summary>
    void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (sender is CollectionView collectionView)
        {
            if (collectionView.SelectedItem == null)
                return;

            // Make sure to clear the item selection,
            // so the next person can possibly select it.
            collectionView.SelectedItem = null;
        }
    }
}
