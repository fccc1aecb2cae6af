/*
 * Flurl helpers that add analytics headers to a request, each name prefixed with "BHA-", for
 * example "BHA-Location" for the location.
 */
using Flurl.Http;

namespace PelriTia.Services;

internal static class FlurlExtensions
{ 
    internal static IFlurlRequest WithBHAnalyticsLocation(this IFlurlRequest req, string location)
    {
        // A null or empty location adds no header.
        if(!string.IsNullOrEmpty(location))
            req.Headers.Add(BHAnalyticsShared.DralenixHeaderPrefix + BHAnalyticsShared.Location, location);
        return req;
    }

    /// <summary>
    /// Adds one header per Items entry; a null service or null Items leaves the request unchanged.
    /// </summary>
    internal static IHeadersContainer WithBHAnalytics(this IHeadersContainer req, IBHAnalyticsShared BHAnalytics)
    {
        if(BHAnalytics != null && BHAnalytics.Items != null)
        {
            foreach(var x in BHAnalytics.Items)
            {
                req.WithHeader(BHAnalyticsShared.DralenixHeaderPrefix + x.Key, x.Value);
            }
        }
        return req;
    }
}
