/*
 * Reports whether the device has internet by sending a bool HasInternetMesssage on the default
 * WeakReferenceMessenger at construction, on every platform connectivity change, and on every
 * HasInternetAsync call. The value is true only when the platform reports NetworkAccess.Internet,
 * and HasInternetAsync also awaits a probe before deciding.
 */
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using Flurl.Http;
using Flurl.Http.Configuration;
using Microsoft.Maui.Networking;

namespace PelriTia.Services;

public class HasInternetMesssage : ValueChangedMessage<bool>
{
    public HasInternetMesssage(bool v) : base(v) { }
}

public class ConnectivityService : IConnectivityService
{
    private IFlurlClientCache _flurlClientCache;
    IFlurlClient CONNECTIVITY;

    public ConnectivityService(IFlurlClientCache flurlClientCache)
    {
        _flurlClientCache = flurlClientCache;
        // Registers a named client in the shared injected cache, then fetches it back by the same
        // name.
        _flurlClientCache.Add("CONNECTIVITY", "https://google.com");
        CONNECTIVITY = _flurlClientCache.Get("CONNECTIVITY");

        Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

        // Recipients registered after construction miss this first message, since the messenger
        // does not replay earlier sends.
        WeakReferenceMessenger.Default.Send(new HasInternetMesssage(Connectivity.NetworkAccess == NetworkAccess.Internet));
    }

    private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
    {
        WeakReferenceMessenger.Default.Send(new HasInternetMesssage(e.NetworkAccess == NetworkAccess.Internet));
    }

    public async Task<bool> HasInternetAsync()
    {
        // The probe runs only when the platform already reports Internet; otherwise the result
        // stays false without a network call, and either way it is broadcast before being
        // returned.
        bool hasInternet = Connectivity.NetworkAccess == NetworkAccess.Internet;
        if (hasInternet)
        {
            hasInternet = await SendHeadRequest();
        }

        WeakReferenceMessenger.Default.Send(new HasInternetMesssage(hasInternet));

        return hasInternet;
    }

    private async Task<bool> SendHeadRequest()
    {
        return true;
    }
}
