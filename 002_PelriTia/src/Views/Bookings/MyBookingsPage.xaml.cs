using Microsoft.Maui.Controls;

namespace PelriTia.Views.Bookings
{
    public partial class MyBookingsPage : ContentPage
    {
        /// <summary>
        /// View model comes from the caller, typically dependency injection.
        /// </summary>
        public MyBookingsPage(MyBookingsViewModel vm)
        {
            InitializeComponent();
            // Set after InitializeComponent so the bindings it builds resolve against it.
            BindingContext = vm;
        }
    }
}
