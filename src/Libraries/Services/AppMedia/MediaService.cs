/*
 * Captures or picks a photo through the MAUI media picker and uploads it to the avatar endpoints.
 * Camera capture copies the photo into the app cache directory and returns that copy's path, while
 * gallery picking returns the picked file's own path. Either path can then go to the send or
 * update methods, which attach it under the field name "image", and a camera copy can be removed
 * afterwards with DeleteTempPhotoFile. Failures come back as null paths or false results rather
 * than as exceptions.
 */
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using velvivan.Constants;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;

namespace velvivan.Libraries.Services.AppMedia
{
    public class MediaService : IMediaService
    {
        public async Task<string> TakePhotoFromCameraAsync()
        {
            try
            {
                // Unsupported capture yields an empty string, but any exception yields null, so
                // callers can tell the two cases apart.
                if (!MediaPicker.IsCaptureSupported)
                    return string.Empty;

                FileResult photo = await MediaPicker.CapturePhotoAsync();
                // The copy goes to the cache directory as a temporary file, which is the kind of
                // path DeleteTempPhotoFile is meant to remove.
                string localFile = Path.Combine(FileSystem.CacheDirectory, photo.FileName);

                using (var stream = await photo.OpenReadAsync())
                using (var newStream = File.OpenWrite(localFile))
                    await stream.CopyToAsync(newStream);

                return localFile;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                LocalEnv.Instance.Log.Info("Error taking photo from camera: " + ex.Message);
                return null;
            }
        }

        public async Task<string> TakePhotoFromGalleryAsync()
        {
            try
            {
                var photo = await MediaPicker.PickPhotoAsync(new MediaPickerOptions { Title = Translate.Text("GallerySelectorTitle") });
                return photo.FullPath;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                LocalEnv.Instance.Log.Info("Error taking photo from gallery: " + ex.Message);
                return null;
            }
        }

        public async Task<bool> SendPhotoToServiceAsync(string photoPath)
        {
            try
            {
                // Without internet access no request is attempted, and the caller gets false, the
                // same result as a failed upload.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    return false;
                }

                var attachments = new Dictionary<string, string>()
                {
                    { "image",photoPath}
                };

                // The attachment dictionary maps the form field name "image" to a file path; it
                // does not hold the photo's bytes.
                await RestUtils.SimplePost(RestApi.CreateClient(), UrlConstants.AVATARS, files: attachments);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<bool> UpdatePhotoToServiceAsync(int id, string photoPath)
        {
            try
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    return false;
                }

                var attachments = new Dictionary<string, string>()
                {
                    { "image",photoPath}
                };
                // AVATARS_UPDATE is formatted with the avatar id, and an empty body dictionary is
                // sent alongside the image attachment.
                await RestUtils.Patch(RestApi.CreateClient(), string.Format(UrlConstants.AVATARS_UPDATE, id), new Dictionary<string, object>(), attachments);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void DeleteTempPhotoFile(string photoPath)
        {
            // The delete runs on a thread-pool task that is not awaited, so this method returns at
            // once and the caller never observes an exception from File.Delete.
            Task.Run(() =>
            {
                File.Delete(photoPath);
            });
        }
    }
}
