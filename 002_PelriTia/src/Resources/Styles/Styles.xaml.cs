/*
 * Code-behind of the Styles resource dictionary; constructing it loads its XAML.
 */
namespace PelriTia.Resources.Styles;

public partial class Styles : ResourceDictionary
{
    public Styles()
    {
        InitializeComponent();
    }
}
