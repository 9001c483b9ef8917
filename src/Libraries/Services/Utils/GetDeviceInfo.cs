using velvivan.Libraries.Services.Utils.Contracts;

namespace velvivan.Libraries.Services.Utils
{
    /// <summary>
    /// An id made once per installation and kept in the preferences, so the same device keeps
    /// the same id across launches.
    /// </summary>
    public class GetDeviceInfo : IGetDeviceInfo
    {
        private const string DeviceIdKey = "device_id";

        public string GetDeviceId()
        {
            var id = Preferences.Default.Get(DeviceIdKey, string.Empty);
            if (!string.IsNullOrEmpty(id)) return id;

            id = Guid.NewGuid().ToString();
            Preferences.Default.Set(DeviceIdKey, id);
            return id;
        }
    }
}
