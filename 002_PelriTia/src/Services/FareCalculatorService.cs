using CommunityToolkit.Maui;
using CommunityToolkit.Mvvm.Messaging;
using PelriTia.Helpers;
using PelriTia.Models;

namespace PelriTia.Services;

/// <inheritdoc cref="FareChartService"/>
public class FareCalculatorService : FareChartService, IFareCalculatorService
{
    public FareCalculatorService(IAPIService apiService, IPopupService popupService, ICache memoryCache, IAuthenticationService authenticationService, INavigationService navigationService, IFirebaseConfigService configurationService) : base (apiService, popupService, memoryCache, authenticationService, navigationService, configurationService)
    {
        // Changing to a non-null region clears the booking caches; these use CacheKeys values
        // rather than the per-region keys that FareChartService builds.
        WeakReferenceMessenger.Default.Register<PreferenceChange<RegionModel>>(this, async (r, m) =>
        {
            if(m.Value != null)
            {
                _memoryCache.ClearCache(CacheKeys.BookingFareZones);
                _memoryCache.ClearCache(CacheKeys.BookingPassengerOptions);
            }
        });
    }
}
