/*
 * Gives readable names to short four-character notification codes; as consts, their values are
 * copied into each use at compile time, so a change needs dependents rebuilt.
 */
namespace velvivan.Constants
{
    public class NotificationsConstants
    {
        public const string NotifyBalanceRelationshipTestPending = "006B";

        public const string NotifyInitialQuizMapPending = "010B";

        public const string NotifySendFeelU = "027A";

        public const string NotifyWelcomeDatingPartner = "001C";

        public const string NotifyWelcomeNoPartner = "001A";

        public const string NotifyWelcomeStablePartner = "001B";

        public const string NotifyRemindMapActivity = "010I";
    }
}
