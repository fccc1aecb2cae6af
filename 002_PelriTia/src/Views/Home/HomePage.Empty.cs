using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using PelriTia.Models;
using PelriTia.ViewModels.Home;
using Microsoft.Maui.Maps;
using PelriTia.Services.Presentation;

namespace PelriTia.Views.Home
{
    public partial class HomePage : ContentPage
    {
    }
}
