/*
 * Makes sure the camera or photo-library permission is granted, asking the user when it is not.
 * Each public method first checks the current status and returns true at once when it is granted.
 * Otherwise it calls the generic CheckPermissions helper with a translated explanation. The helper
 * requests the permission and, if it is still not granted, shows an alert that offers to open the
 * app's settings page. Every failure ends as false for the public methods, with the exception
 * tracked and logged.
 */
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Session;
using Application = Microsoft.Maui.Controls.Application;

namespace velvivan.Libraries.Services.AppPermissions
{
    public class PermissionsService : IPermissionsService
    {
        public async Task<bool> CheckCameraPermissions()
        {
            try
            {

                if (await Permissions.CheckStatusAsync<Permissions.Camera>() == PermissionStatus.Granted)
                    return true;

                // Only Granted counts as success, so any other status the helper returns,
                // including Unknown after an exception, gives false.
                return await CheckPermissions<Permissions.Camera>(Translate.Text("CameraPermissionDialog")) == PermissionStatus.Granted;
            }
            catch (Exception ex) {
                Crashes.TrackError(ex);
                LocalEnv.Instance.Log.Error($"Error in {nameof(PermissionsService)}-{nameof(CheckCameraPermissions)} - {ex.Message}");
                return false;
            }
        }

        public async Task<bool> CheckGalleryPermissions()
        {
            try
            {
                if (await Permissions.CheckStatusAsync<Permissions.Photos>() == PermissionStatus.Granted)
                    return true;

                return await CheckPermissions<Permissions.Photos>(Translate.Text("GalleryPermissionDialog")) == PermissionStatus.Granted;
            }
            catch (Exception ex) {
                Crashes.TrackError(ex);
                LocalEnv.Instance.Log.Error($"Error in {nameof(PermissionsService)}-{nameof(CheckGalleryPermissions)} - {ex.Message}");
                return false;
            }
        }

        private async Task<PermissionStatus> CheckPermissions<TPermission>(string message) where TPermission : Permissions.BasePermission, new()
        {
            // Set when a non-iOS request is denied; it forces the re-check below.
            bool request = false;

            try
            {
                var status = await Permissions.RequestAsync<TPermission>();

                if (status == PermissionStatus.Denied)
                {
                    // On iOS a denied request leads straight to the alert, and the status is
                    // returned without the re-check that other platforms go through.
                    if (DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        // DisplayAlert gives a Task<bool> that is true when the settings button is
                        // chosen; the null-conditional chain yields null when there is no current
                        // application or main page, and then no alert is shown.
                        var shouldOpenSettings = Application.Current?.MainPage?.DisplayAlert(Translate.Text("PermissionsTitleDialog"), message, Translate.Text("GoToSettingsPermissions"), "OK");

                        if (shouldOpenSettings == null)
                            return status;

                        if (await shouldOpenSettings)
                            AppInfo.ShowSettingsUI();

                        return status;
                    }
                    else
                        request = true;
                }

                if (request || status != PermissionStatus.Granted)
                {

                    // The status is read again after the request so the decision to show the alert
                    // uses the permission as it stands now.
                    status = await Permissions.CheckStatusAsync<TPermission>();

                    if (status != PermissionStatus.Granted)
                    {
                        var shouldOpenSettings = Application.Current?.MainPage?.DisplayAlert(Translate.Text("PermissionsTitleDialog"), message, Translate.Text("GoToSettingsPermissions"), "OK");

                        if (shouldOpenSettings == null)
                            return status;

                        if (await shouldOpenSettings)
                            AppInfo.ShowSettingsUI();

                        return status;
                    }

                }

                return status;
            }
            catch (Exception)
            {
                // Exceptions become Unknown, which the public callers treat as not granted.
                return PermissionStatus.Unknown;
            }
        }
    }
}
