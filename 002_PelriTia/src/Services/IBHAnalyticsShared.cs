/*
 * Exposes a settable string-to-string dictionary of shared analytics items.
 */
using System.Collections.Generic;

namespace PelriTia.Services
{
    public interface IBHAnalyticsShared
    {
        Dictionary<string, string> Items { get; set; }
    }
}
