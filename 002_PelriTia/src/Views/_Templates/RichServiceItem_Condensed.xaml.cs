/*
 * Defines a Border-derived view whose content comes entirely from its XAML markup.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;

using PelriTia.Models;
using CommunityToolkit.Mvvm.Input;
using Font = Microsoft.Maui.Font;

namespace PelriTia.Views._Templates
{
    public partial class RichServiceItem_Condensed : Microsoft.Maui.Controls.Border
    {
        public RichServiceItem_Condensed()
        {
            // Loads the XAML; elements named there stay unset until this call returns.
            InitializeComponent();
        }
    }
}
