/*
 * Contact page shown with the company view model as its binding context.
 */
namespace PelriTia.Views.Company;

public partial class ContactPage : ContentPage
{
    public ContactPage(CompanyViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
