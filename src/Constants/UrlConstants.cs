/*
 * Builds the server addresses the app calls from one host chosen during type initialization:
 * URL_BASE() picks the host, API_URL adds the API path, and the other fields extend API_URL or one
 * another. Static readonly fields initialize in the order they appear, so each field must sit
 * below every field it concatenates. Fields containing {0} are string.Format templates for an id,
 * and some fields hold only a relative path with no host.
 */
namespace velvivan.Constants;

public static class UrlConstants
{
    private const string NGINX_SSL_PORT_DEV = "20000";

    private const string NGINX_SSL_PORT_PRE = "21003";
    public const string TwitterVelvivanUrl = "https://twitter.com/exampleapp/";

    public const string FacebookVelvivanUrl = "https://www.facebook.com/exampleapp/";

    public const string TiktokVelvivanUrl = "https://www.tiktok.com/@exampleapp";

    /// <summary>
    /// Returns the APP_SERVER_URL setting where it is set, else SERVER_URL_STORE, whatever ModeEnv
    /// holds, so every address below points at that host.
    /// </summary>
    public static string URL_BASE()
    {
        var baseUrl = System.Environment.GetEnvironmentVariable("APP_SERVER_URL") ?? SERVER_URL_STORE;

        return baseUrl;
    }
        

    private static readonly string SERVER_URL_DEV = "http://dev.app.example:"+NGINX_SSL_PORT_DEV;
    private static readonly string SERVER_URL_PRE ="https://pre.app.example:"+NGINX_SSL_PORT_PRE;
    /// <summary>
    /// Must stay above FaqUrl and every other field that calls URL_BASE(): if it were still null
    /// when URL_BASE() ran without APP_SERVER_URL, the ?? would return null and FaqUrl would become
    /// just "/frequently_asked_questions/".
    /// </summary>
    private static readonly string SERVER_URL_STORE = "https://app.example";
    public static readonly string FaqUrl = URL_BASE() + "/frequently_asked_questions/";

    public static readonly string AcknowledgementsUrl = URL_BASE() + "/acknowledgements/";
    /// <summary>
    /// Declared above API_URL for the same reason; below it, API would still be null when API_URL
    /// is built, and string concatenation would treat it as empty, dropping the "/api/" segment.
    /// </summary>
    private static readonly string API = "/api/";
    
    
    public static readonly string API_URL = URL_BASE() + API;
    public static readonly string AUTH_API_URL = API_URL + "auth/";
    public static readonly string GOOGLE_SIGN_IN = AUTH_API_URL + "google/";
    public static readonly string APPLE_SIGN_IN = AUTH_API_URL + "apple/";
    public static readonly string FACEBOOK_SIGN_IN = AUTH_API_URL + "facebook/";
    public static readonly string AUTH_USER_URL = AUTH_API_URL + "user/";
    public static readonly string RECOVER_PASSWORD_URL = API_URL + "password_reset/";
    
    /// <summary>
    /// USERS is only a relative segment, so DYNAMIC_LINK through ASSIGN_FEELS carry no host or
    /// /api/ prefix and no trailing slash; DYNAMIC_LINK, for instance, is "users/dynamic-link".
    /// </summary>
    private static readonly string USERS = "users/";
    /// <summary>
    /// Like USERS, these are relative paths that must be joined to a base address before use;
    /// AVATARS_UPDATE takes an id in {0}.
    /// </summary>
    public static readonly string COUPLES = "couples/";
    public static readonly string AVATARS = "avatars/";
    public static readonly string AVATARS_UPDATE = "avatars/{0}/";
    public static readonly string DYNAMIC_LINK = USERS + "dynamic-link";
    public static readonly string LINK_COUPLE = USERS + "link-couple";
    public static readonly string UNLINK_COUPLE = USERS + "unlink-couple";
    public static readonly string DEACTIVATE_PREMIUM = USERS + "deactivate-premium";
    public static readonly string INVITATION_CODE_LINK = USERS + "invitation-link";
    public static readonly string ACTIVE_USER = USERS + "active-user";
    public static readonly string ASSIGN_FEELS = USERS + "assign_feels";
    public static readonly string UNSUBSCRIBE_FORM = API_URL + "unsubscribe-form/";
    public static readonly string USERS_CHAT_AI = API_URL + "users-chat-ai/";
    public static readonly string USERS_CHAT_AI_IDENTITY = USERS_CHAT_AI + "identity/";

    public static readonly string CARDS = API_URL + "cards/";
    public static readonly string CARD = CARDS + "{0}/";
    public static readonly string DYNAMICS_CARDS = CARDS + "dynamics/";
    
    public static readonly string DATING_CARDS = CARDS + "dating/";
    
    public static readonly string DAILY_CARDS = API_URL + "daily-couple-user-activities/";
    
    public static readonly string DAILY_CARD = DAILY_CARDS + "{0}/";

    /// <summary>
    /// Relative paths again, with no API_URL prefix; DEVICES_UPDATE takes an id in {0}.
    /// </summary>
    public static readonly string DEVICES = "devices/";
    public static readonly string DEVICES_UPDATE = "devices/{0}/";

    public static readonly string CATEGORIES = API_URL + "categories/";
    public static readonly string CATEGORIES_EXPLORE = CATEGORIES + "explore/";
    public static readonly string CATEGORY = API_URL + "categories/{0}/";

    public static readonly string DIALOGS = API_URL + "dialogs/";
    public static readonly string DIALOG_DETAIL = DIALOGS + "{0}/";
    public static readonly string ON_BOARDING = API_URL + "onboarding/";

    public static readonly string MAIN_DIALOGS = API_URL + "main_dialogs/";

    public static readonly string RATE_DIALOGS = API_URL + "rate_dialogs/";

    public static readonly string RATE_DIALOGS_DATIL = RATE_DIALOGS + "{0}/";

    public static readonly string FEELU = API_URL + "feelu/";
    /// <summary>
    /// The placeholder sits mid-path, so string.Format(FEELU_CREATE_NOTIFICATION, 7) yields
    /// ".../api/feelu/7/create-notification/".
    /// </summary>
    public static readonly string FEELU_CREATE_NOTIFICATION = FEELU + "{0}/create-notification/";
    public static readonly string FEELU_DETAIL = FEELU + "{0}/";
    public static readonly string GIFS = FEELU + "gifs/";

    public static readonly string EVENTS = API_URL + "events/";
    public static readonly string EVENT = EVENTS + "{0}/";

    public static readonly string POSTS = API_URL + "posts/";
    public static readonly string POST = API_URL + "posts/{0}/";

    private static readonly string PROMOTIONS = API_URL + "promotions/";
    
    public static readonly string APPLICABLE_USER = PROMOTIONS + "applicable_user/";
    

    public static readonly string PRODUCTS = API_URL + "products/";
    

    public static readonly string PURCHASES = API_URL + "purchases/";
    public static readonly string PURCHASE = API_URL + "purchases/{0}/";
    /// <summary>
    /// Passes the product as a query parameter instead of a path segment; formatting with
    /// "sub_month" gives a URL ending in "purchases/?product=sub_month".
    /// </summary>
    public static readonly string GET_PURCHASE = API_URL + "purchases/" + "?product={0}";
    public static readonly string ROULETTE_SPIN = PRODUCTS + "roulette-spin/";

    public static readonly string MAPS = API_URL + "usermaps/";
    public static readonly string MAPS_DETAIL = API_URL + "usermaps/{0}/";

    /// <summary>
    /// These quiz templates take the same id in {0} as MAPS_DETAIL and differ only in the trailing
    /// action segment.
    /// </summary>
    public static readonly string MAPS_INITIAL_QUIZ = API_URL + "usermaps/{0}/initial-quiz/";
    public static readonly string MAPS_INITIAL_QUIZ_ANSWER = API_URL + "usermaps/{0}/answer-quiz/";
    public static readonly string MAPS_INITIAL_QUIZ_NOTIFY = API_URL + "usermaps/{0}/notify-initial-quiz/";
    public static readonly string IQUIZ_STATS = API_URL + "user-progress/stats/";
 
    public static readonly string COUPLE_PROGRESS = API_URL + "user-progress/couple-progress/";    
    public static readonly string IQUIZ = API_URL + "initial-quiz/";             
    public static readonly string IQUIZ_ANSWERS = API_URL + "initial-quiz/answer/";
    
    private static readonly string UserActivityBase = API_URL + "user-activities/";

    public static readonly string USER_ACTIVITY = UserActivityBase + "{0}/";
    
    /// <summary>
    /// Built on the USER_ACTIVITY template, so the {0} is kept: formatting with 5 gives
    /// ".../api/user-activities/5/like/".
    /// </summary>
    public static readonly string LIKE_USER_ACTIVITY = USER_ACTIVITY + "like/";
    public static readonly string USER_ACTIVITY_TRUTH_OR_DARE = USER_ACTIVITY + "choose-truth-dare/";
    
    public static readonly string PREMIUMLIST = API_URL + "activity-topics-premium/";

    private static readonly string QUIZ = API_URL + "quiz/";
    public static readonly string USER_QUIZ = QUIZ + "user-quiz/";
    public static readonly string USER_QUIZ_DETAIL = QUIZ + "user-quiz/{0}/";
    public static readonly string USER_ANSWER = QUIZ + "user-answer/";

    /// <summary>
    /// Adds a sub-path after the category id, so id 3 gives
    /// ".../api/categories/3/self-evaluation-quiz/".
    /// </summary>
    public static readonly string SEVAL = API_URL + "categories/{0}/self-evaluation-quiz/";
    
    public static readonly string SEVAL_ANSWERS = API_URL + "categories/{0}/answer-self-evaluation-quiz/";

    public static readonly string USER_IN_APP_NOTIFICATIONS = API_URL + "user-in-app-notifications/";

    /// <summary>
    /// Detail template that appends an id under the list URL, as USER_MODAL_NOTIFICATION does for
    /// modal notifications.
    /// </summary>
    public static readonly string USER_IN_APP_NOTIFICATION = USER_IN_APP_NOTIFICATIONS + "{0}/";

    public static readonly string USER_MODAL_NOTIFICATIONS = API_URL + "user-modal-notifications/";

    public static readonly string USER_MODAL_NOTIFICATION = USER_MODAL_NOTIFICATIONS + "{0}/";

    private static readonly string NOTIFICATION = API_URL + "notification/";

    public static readonly string SEND_NOTIFICATION = NOTIFICATION + "send/";

    public static readonly string WALKTHROUGH = API_URL + "walkthrough/";

    /// <summary>
    /// Detail template for one walkthrough: id 2 gives ".../api/walkthrough/2/".
    /// </summary>
    public static readonly string WALKTHROUGH_DATAIL = WALKTHROUGH + "{0}/";
}
