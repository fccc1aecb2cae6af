/*
 * Documents and information page, bound to the view model its constructor is given.
 */
namespace PelriTia.Views.Company;

public partial class DocumentsAndInformationPage : ContentPage
{
    public DocumentsAndInformationPage(DocumentAndInformationViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
