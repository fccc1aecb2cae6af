/*
 * The view model receives a ServiceUpdateModel through Shell navigation query parameters and
 * exposes it as an observable property. The model turns an RSS item into display fields,
 * converting its HTML description into a web view source styled with an app resource.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Converters;
using PelriTia.Helpers;
using PelriTia.Models;
using Flurl;
using System.Globalization;
using System.Threading.Tasks;
namespace PelriTia.Views.Company;

public partial class ServiceUpdateViewModel : BaseViewModel, IQueryAttributable
{
    [ObservableProperty]
    ServiceUpdateModel? serviceUpdate;
    public ServiceUpdateViewModel(IServiceProvider serviceProvider) : base(serviceProvider) { }
    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Throws if the query has no "Item" key; a value of another type gives null.
        ServiceUpdate = query["Item"] as ServiceUpdateModel;
    }

    internal override Task OnAppearing() => Task.CompletedTask;

    internal override Task OnDisappearing() => Task.CompletedTask;
}


public class ServiceUpdateModel
{
    public ServiceUpdateModel(RssModelModel x)
    {
        Title = x.Title;
        SubTitle = x.When;

        object? baseHTLStyle = null;
        // The style stays null if there is no current application or no such resource.
        Application.Current?.Resources.TryGetValue("BaseHTMLStyle", out baseHTLStyle);
        Description = (HtmlWebViewSource?)new HtmlWebViewSourceConverter().Convert(StringHelper.RemoveTarget_Blank(x.Description), typeof(HtmlWebViewSource),
            baseHTLStyle, CultureInfo.CurrentCulture);

        // AffectedServices stays null, not empty, when the item lists none.
        if (x.AffectedServices != null && x.AffectedServices.Any())
            AffectedServices = x.AffectedServices.Select(a => a.Title).ToList();
    }

    public string Title { get; set; }
    public string? SubTitle { get; set; }
    public List<string>? AffectedServices { get; set; }
    public HtmlWebViewSource? Description { get; set; }
}
