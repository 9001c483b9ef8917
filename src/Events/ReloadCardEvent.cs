/*
 * A Prism pub/sub event with no payload; subscribers receive only the notification.
 */
namespace velvivan.Events;

using Prism.Events;

public class ReloadCardEvent: PubSubEvent
{
    
}
