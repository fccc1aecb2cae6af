/*
 * Code-behind that only loads the view's XAML markup on construction.
 */
namespace PelriTia.Views._Templates;

public partial class NoInternetTemplate
{
    public NoInternetTemplate()
    {
        InitializeComponent();
    }
}
