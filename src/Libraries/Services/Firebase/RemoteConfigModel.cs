/*
 * Holds a paywall subscription type and a flag for a special paywall.
 */
using velvivan.Constants.Enums;

namespace velvivan.Libraries.Services.Firebase;

public class RemoteConfigModel
{
    public SubscriptionTypeEnum PaywallType { get; set; }
    public bool IsSpecialPaywall { get; set; }
}
