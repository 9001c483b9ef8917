// Stand-in for Android's permission prompt: MAUI's Permissions have no implementation off the phone, so the host
// answers the camera and gallery checks as a user tapping Allow would.
using velvivan.Libraries.Services.AppPermissions;

namespace Host;

sealed class AllowedPermissions : IPermissionsService
{
    public Task<bool> CheckCameraPermissions() => Task.FromResult(true);
    public Task<bool> CheckGalleryPermissions() => Task.FromResult(true);
}
