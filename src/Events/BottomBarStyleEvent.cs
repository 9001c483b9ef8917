/*
 * A Prism pub/sub event whose subscribers receive an AppStyle value.
 */
namespace velvivan.Events;

using Constants.Enums;
using Prism.Events;

public class BottomBarStyleEvent : PubSubEvent<AppStyle>
{
    
}
