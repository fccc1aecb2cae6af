/*
 * Generic permission contract: takes any Permissions.BasePermission subtype and returns a
 * PermissionStatus.
 */
using Microsoft.Maui.ApplicationModel;

namespace PelriTia.Services;

public interface IPermisssionsService
{
    Task<PermissionStatus> CheckAndRequestPermissionAsync<T>(T permission) where T : Permissions.BasePermission;
}
