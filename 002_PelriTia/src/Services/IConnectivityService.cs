/*
 * Asynchronous check of whether an internet connection is currently available.
 */
using System.Threading.Tasks;

namespace PelriTia.Services
{
    public interface IConnectivityService
    {
        Task<bool> HasInternetAsync();
    }
}
