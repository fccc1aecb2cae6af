using Microsoft.Maui.ApplicationModel;
#if ANDROID
using static Android.Provider.DocumentsContract;
#endif

namespace PelriTia.Platforms.Android;

/// <summary>
/// A MAUI permission that asks Android for nothing.
/// </summary>
public class PickPhotoPermission : Permissions.BasePlatformPermission
{
#if ANDROID
    public override (string androidPermission, bool isRuntime)[] RequiredPermissions
    {
        get
        {
            // An empty list means the check needs no runtime grant.
            var results = new List<(string androidPermission, bool isRuntime)>();

            return results.ToArray();
        }
    }
#endif
}
