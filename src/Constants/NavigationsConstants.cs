/*
 * Collects string keys as constants in one shared place. A key written by one part of the code and
 * read by another matches only through the same text, so changing a value breaks every reader that
 * still uses the old text. Most values equal their member names, while the Firebase region holds
 * short codes instead.
 */
namespace velvivan.Constants
{
    public static class NavigationsConstants
    {
        /// <summary>
        /// In this block and the ones below, except the notification codes, each value equals its
        /// member name, so a literal typed with the same spelling still matches.
        /// </summary>
        public const string Activity = "Activity";
        public const string ActivityPremium = "ActivityPremium";
        public const string Animation = "Animation";
        public const string ButtonText = "ButtonText";
        public const string CardInstanceGuid = "CardInstanceGuid";
        public const string CardObject = "CardObject";
        public const string Category = "Category";
        public const string CategoryId = "CategoryId";
        public const string CenterButtons = "CenterButtons";
        public const string CenterContent = "CenterContent";
        public const string CoupleObjectId = "CoupleObjectId";
        public const string Dating = "Dating";
        public const string Delete = "Delete";
        public const string GoAvatar = "GoAvatar";
        public const string GoCamera = "GoCamera";
        public const string GoGallery = "GoGallery";
        public const string GoToJourney = "GoToJourney";
        public const string Image = "Image";
        public const string InstructionDescription = "InstructionDescription";
        public const string InstructionTitle = "InstructionTitle";
        public const string IsAnswer = "IsAnswer";
        public const string IsAnswerCouple = "IsAnswerCouple";
        public const string IsGrouped = "IsGrouped";
        public const string IsImageCircle = "IsImageCircle";
        public const string IsPending = "IsPending";
        public const string IsRegister = "IsRegister";
        public const string ListObjectForDialog = "ListObjectForDialog";
        public const string MakeQuiz = "MakeQuiz";
        public const string Map = "Map";
        public const string Message = "Message";
        public const string Name = "Name";
        public const string NextLevel = "NextLevel";
        public const string Notification = "Notification";
        public const string NotificationDialog = "NotificationDialog";
        public const string Object = "Object";
        public const string ObjectForDialog = "ObjectForDialog";
        public const string ObjectId = "ObjectId";
        public const string ObjectList = "ObjectList";
        public const string OnBoardingPage = "OnBoardingPage";
        public const string OptionsList = "OptionsList";
        public const string PassStable = "PassStable";
        public const string PostObject = "PostObject";
        public const string PromoPage = "PromoPage";
        public const string Purchase = "Purchase";
        public const string RemoteConfig = "RemoteConfig";
        public const string ResponseSent = "ResponseSent";
        public const string RoulettePage = "RoulettePage";
        public const string SecondaryButtonText = "SecondaryButtonText";
        public const string SeeJourney = "SeeJourney";
        public const string Send = "Send";
        public const string SessionTime = "SessionTime";
        public const string Simple = "Simple";
        public const string Skip = "Skip";
        public const string SpeedCallShowResults = "SpeedCallShowResults";
        public const string SubTitle = "SubTitle";
        public const string Title = "Title";
        public const string TypeId = "TypeId";
        public const string Url = "Url";
        public const string User = "User";
        public const string UserActivity = "UserActivity";
        public const string UserActivityId = "UserActivityId";
        public const string UserMap = "UserMap";
        public const string UserMapId = "UserMapId";
        public const string Action = "Action";
        public const string IsWithoutCouple = "IsWithoutCouple";
        public const string Link = "Link";
        public const string LinkAction = "LinkAction";
        public const string NewUser = "NewUser";
        public const string NextPage = "NextPage";
        public const string PendingCouple = "PendingCouple";
        public const string ReloadApp = "ReloadApp";
        public const string ReloadBalanceRelationship = "ReloadBalanceRelationship";
        /// <summary>
        /// ReloadCards, ReloadCardsAndInit and ResetCards are distinct strings, so code that checks
        /// for one of them will not react to the other two.
        /// </summary>
        public const string ReloadCards = "ReloadCards";
        public const string ReloadCardsAndInit = "ReloadCardsAndInit";
        public const string ResetCards = "ResetCards";
        public const string ReloadJourney = "ReloadJourney";
        public const string ReloadPosts = "ReloadPosts";
        public const string ReloadUser = "ReloadUser";
        public const string SecondaryAction = "SecondaryAction";
        public const string SeeResult = "SeeResult";
        public const string SelfEvaluationSent = "SelfEvaluationSent";

        #region Firebase Cloud Messaging Notifications
        /// <summary>
        /// These values are codes, not member names. Codes sharing a numeric prefix, such as 001A,
        /// 001B and 001C, differ only in the final letter, and matching is on the whole string, so
        /// each is a separate key.
        /// </summary>
        public const string NotifyBalanceRelationshipTestPending = "006B"; // Balance in Couple or Relationship Test Activity
        public const string NotifyInitialQuizMapPending = "010B"; // Initial Quiz Map Pending
        public const string NotifySendFeelU = "027A"; // Send FeelU to Discover your partner's emotional needs.
        public const string NotifyWelcomeDatingPartner = "001C"; // DATING - Welcome the user
        public const string NotifyWelcomeNoPartner = "001A"; // NO PARTNER - Welcome the user
        public const string NotifyWelcomeStablePartner = "001B"; // STABLE - Welcome the user
        public const string NotifyRemindMapActivity = "010I"; // Remind Map Activity.
        #endregion

        #region Feathers Services Parameters
        /// <summary>
        /// These two are parameter names, and like the first block their values equal their member
        /// names.
        /// </summary>
        public const string DisplayMessageInApp = "DisplayMessageInApp";
        public const string DisplayImageInApp = "DisplayImageInApp";
        #endregion
    }
}
