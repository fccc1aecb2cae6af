using Microsoft.Maui.Controls;
using PelriTia.Resources.Strings;
using PelriTia.Services;

namespace PelriTia.Views.Bookings;

public partial class BookingPage : ContentPage
{
}
