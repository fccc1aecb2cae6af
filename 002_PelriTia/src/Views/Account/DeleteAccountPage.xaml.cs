/*
 * Binds the injected view model as the page's data context and, once a height change is reported,
 * sizes the animation from the space the text and button blocks leave.
 */
using PelriTia.Resources.StringResources;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Controls.Shapes;
using SkiaSharp.Extended.UI.Controls;
// All the code in this file is included in all platforms.

namespace PelriTia.Views.Account;

public partial class DeleteAccountPage
{
    public DeleteAccountPage(DeleteAccountViewModel vm)
	{
		InitializeComponent();
        BindingContext = vm;
	}
    private void textBlock_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Height))
        {
            // Only sizes the animation while it has no height yet.
            if (animation.Height <= 0)
            {
                // For example, a page height of 800 with blocks of 200 and 100 gives 800 - 300 *
                // 1.75 = 275.
                animation.HeightRequest = this.Height - (textBlock.Height + buttonBlock.Height) * 1.75;
            }
        }
    }
}
