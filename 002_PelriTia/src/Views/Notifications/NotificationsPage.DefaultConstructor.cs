/*
 * Parameterless constructor for the notifications page that loads its XAML-declared controls via
 * InitializeComponent.
 */
using PelriTia.ViewModels;

namespace PelriTia.Views.Notifications
{
    public partial class NotificationsPage : ContentPage
    {

        public NotificationsPage()
        {
            InitializeComponent();
        }
    }
}
