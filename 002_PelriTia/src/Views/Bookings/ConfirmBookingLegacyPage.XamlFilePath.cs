using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace PelriTia.Views.Bookings;

[XamlFilePath("Views/Bookings/ConfirmBookingLegacyPage.xaml")]
public partial class ConfirmBookingLegacyPage : ContentPage
{
}
