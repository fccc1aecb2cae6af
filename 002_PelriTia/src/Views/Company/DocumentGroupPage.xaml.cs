/*
 * Shows one document group, bound to the view model it is given.
 */
namespace PelriTia.Views.Company;

public partial class DocumentGroupPage : ContentPage
{
    public DocumentGroupPage(DocumentGroupViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
