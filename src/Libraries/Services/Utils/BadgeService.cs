using CommunityToolkit.Maui.ApplicationModel;
using velvivan.Libraries.Services.Utils.Contracts;

namespace velvivan.Libraries.Services.Utils
{
    /// <summary>
    /// The number on the app icon, through the toolkit's badge (launcher-specific providers are
    /// set in MainApplication).
    /// </summary>
    public class BadgeService : IBadgeService
    {
        public void SetCount(uint value)
        {
            Badge.Default.SetCount(value);
        }
    }
}
