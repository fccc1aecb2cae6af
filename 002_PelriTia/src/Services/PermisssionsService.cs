/*
 * Checks a platform permission and asks the user for it if it is not already granted. Failures are
 * turned into an ExceptionMessage for the UI or a crash-service log entry, and the call then
 * reports an Unknown status.
 */
using CommunityToolkit.Mvvm.Messaging;
using static Microsoft.Maui.ApplicationModel.Permissions;
using static PelriTia.Models.WeakReferenceMessages;
using System;
using System.Threading.Tasks;

namespace PelriTia.Services
{
    public class PermisssionsService : IPermisssionsService
    {
        private IFirebaseCrashlyticsService _crashService;

        public PermisssionsService(IFirebaseCrashlyticsService crashService)
        {
            _crashService = crashService;
        }
        /// <summary>
        /// Any status other than Granted, including Denied or Restricted, triggers a request. The
        /// caller receives whatever status the request returns.
        /// </summary>
        public async Task<Microsoft.Maui.ApplicationModel.PermissionStatus> CheckAndRequestPermissionAsync<T>(T permission) where T : BasePermission
        {
            try
            {
                var status = await permission.CheckStatusAsync();
                if (status != Microsoft.Maui.ApplicationModel.PermissionStatus.Granted)
                {
                    status = await permission.RequestAsync();
                }

                return status;
            }
            catch (Microsoft.Maui.ApplicationModel.FeatureNotSupportedException fnsEx)
            {
                // Feature not supported on device
                WeakReferenceMessenger.Default.Send(new ExceptionMessage(fnsEx));
            }
            catch (Microsoft.Maui.ApplicationModel.FeatureNotEnabledException fneEx)
            {
                // Feature not enabled on device
                WeakReferenceMessenger.Default.Send(new ExceptionMessage(fneEx));
            }
            catch (Microsoft.Maui.ApplicationModel.PermissionException pEx)
            {
                // Permissions not available
                WeakReferenceMessenger.Default.Send(new ExceptionMessage(pEx));
            }
            catch (Exception ex)
            {
                // Unexpected exceptions are only logged through the crash service. No message
                // reaches the UI.
                _crashService.Log(ex.Message);
            }

            // Every caught exception ends here, so callers must treat Unknown as "could not
            // determine".
            return await Task.FromResult(Microsoft.Maui.ApplicationModel.PermissionStatus.Unknown);
        }
    }
}
