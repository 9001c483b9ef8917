/*
 * Checks camera and gallery permissions asynchronously, each returning true or false.
 */
using velvivan.Constants;
using System.Threading.Tasks;

namespace velvivan.Libraries.Services.AppPermissions
{
    public interface IPermissionsService
    {
        Task<bool> CheckCameraPermissions();
        Task<bool> CheckGalleryPermissions();
    }
}
