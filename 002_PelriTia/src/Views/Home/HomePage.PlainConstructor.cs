/*
 * Gives the home page a parameterless constructor that only builds its controls from XAML.
 */
using Microsoft.Maui.Controls;
using PelriTia.ViewModels.Home;

namespace PelriTia.Views.Home
{
    public partial class HomePage : ContentPage
    {
        #region Constructors

        public HomePage()
        {
            // Named XAML elements stay null until this call has run.
            InitializeComponent();
        }

        #endregion Constructors
    }
}
