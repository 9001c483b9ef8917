/*
 * Contract for getting a photo from the camera or gallery as a path string, then sending it, or
 * updating it by id, using that path, and deleting the temporary file at the path.
 */
using System.Threading.Tasks;

namespace velvivan.Libraries.Services.AppMedia
{
    public interface IMediaService
    {
        Task<string> TakePhotoFromCameraAsync();
        Task<string> TakePhotoFromGalleryAsync();
        Task<bool> SendPhotoToServiceAsync(string photoPath);
        Task<bool> UpdatePhotoToServiceAsync(int id, string photoPath);
        void DeleteTempPhotoFile(string photoPath);
    }
}
