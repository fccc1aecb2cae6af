/*
 * Builds the documents-and-information menu. When the page appears, document groups are fetched on
 * a background task. Each group becomes a menu entry whose command navigates to the document group
 * route, with the group passed as a parameter.
 */
using System.CodeDom.Compiler;
using CommunityToolkit.Mvvm.ComponentModel;
using PelriTia.Services;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Resources.StringResources;

namespace PelriTia.Views.Company;

public partial class DocumentAndInformationViewModel : CompanyViewModel
{
    [ObservableProperty]
    private List<ExtendedMenuItem> menuItems = new();

    public DocumentAndInformationViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    internal override async Task OnAppearing()
    {
        _ = Task.Run(() =>
        {
            GetDocuments();
        });
    }

    internal override Task OnDisappearing()
    {
        return Task.CompletedTask;
    }

    private async Task GetDocuments()
    {
        // Stops overlapping fetches when the page reappears before an earlier load has finished.
        if (IsBusy)
            return;
        try
        {
            IsBusy = true;
            var result = await dataManagementService.GetDocumentsAsync() ;


            var menu = new List<ExtendedMenuItem>();

            // Each item's Title fills both Text and Title on its entry.
            result.Objects.ForEach(item =>
            {
                menu.Add(new ExtendedMenuItem
                {
                    Text = item.Title,
                    Title = item.Title,
                    SubTitle = item.SubTitle,
                    Command = navigationService.GoToWithParametersAsync_Command,
                    CommandParameter = new RouteWithParams
                    {
                        Route = "Company_DocumentsAndInformation_DocumentGroup",
                        RouteParameters = new Dictionary<string, object> { { "DocumentGroup", item } }
                    }
                });
            });

            // The list is built locally and then assigned once, so the bound view gets a single
            // change notification with every entry.
            MenuItems = menu;
        }
        catch (Exception e)
        {
            // Errors go to HandleException with an empty message and are not rethrown, and the
            // finally block still clears IsBusy.
            HandleException(e, "", ErrorResources.Error, false);
        }
        finally
        {
            IsBusy = false;
        }
    }
}
