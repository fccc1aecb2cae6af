/*
 * Declares the app's navigation contract: Shell routing, the account and action menus, app-link
 * and payment redirects, and commands that views bind to. It also gives static access to the
 * current Shell and a small route-plus-parameters holder.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using PelriTia.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace PelriTia.Services
{
    public interface INavigationService
    {
        // Menus
        ObservableCollection<MenuItem> AccountMenu { get; }
        ObservableCollection<MenuItem> PrimaryActionMenu { get; }

        Task InitializeAsync(bool andGoToRoot = true);
        
        // Main functionality

        Task GoToAsync(string route, IDictionary<string, object> routeParameters, bool animate = true);

        Task GoToAsync(string route, bool animate = true);

        Task GoToUrl(string url, BrowserLaunchMode mode = BrowserLaunchMode.SystemPreferred);

        Task GoBackAsync();

        Task GoToRootAsync(bool animate = true);

        Task ManagePendingAppLinks();

        Task TryDumpPagesInStack(List<string> pages);

        Task PayWithCardAsync(string url);

        Task PayWithWalletAsync(string url);

        /// <summary>
        /// Takes the page of the last open window as a Shell. It yields null when there is no
        /// current application, no window, or the page is not a Shell, so callers must null-check
        /// it.
        /// </summary>
        public static Shell? CurrentShell => Application.Current?.Windows.LastOrDefault()?.Page as Shell;

        Task GoBackToAsync(string routePath, string fallbackPath, IDictionary<string, object> routeParameters);

        Task SetActionMenuItems(params DynamicMenuKey[] keys);

        Task SetAccountMenu();

        Task RateBooking(string bookingId);

        // Properties

        IAsyncRelayCommand GoToAsync_Command { get; }

        IAsyncRelayCommand GoToWithParametersAsync_Command { get; }

        IAsyncRelayCommand AuthenticateCommand { get; }

        IAsyncRelayCommand SignOutCommand { get; }

        Uri PendingUniversalLink { get; set; }

        string RedirectRouteAfterPaying { get; set; }
  
        ShellNavigationSource LastNavigationSource { get; set; }
    }

    /// <summary>
    /// Pairs a Shell route with the parameter dictionary to pass to it.
    /// </summary>
    public class RouteWithParams
    {
        /// <summary>
        /// The default! initializers only silence nullability warnings. Both properties start out
        /// null until they are assigned.
        /// </summary>
        public string Route { get; set; } = default!;
        public IDictionary<string, object> RouteParameters { get; set; } = default!;
    }
}
