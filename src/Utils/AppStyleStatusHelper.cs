using Prism.Events;
using velvivan.Constants.Enums;
using velvivan.Events;

namespace velvivan.Utils;

/// <summary>
/// Tells the tab host which style the page now showing wants for the bottom bar.
/// </summary>
public static class AppStyleStatusHelper
{
    public static void Change(IEventAggregator eventAggregator, AppStyle style)
    {
        eventAggregator.GetEvent<BottomBarStyleEvent>().Publish(style);
    }
}
