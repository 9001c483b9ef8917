/*
 * Collects the app's fixed identifiers: a mode string compared against the Dev, Pre and Pro names
 * to derive three mode flags, subscription product ids, and keys for journey and couple-linking
 * steps.
 */
namespace velvivan.Constants;

public static class AppConstants
{
    public const string ModeEnv = "Store";
    public const string Dev = "Dev";
    public const string Pre = "Pre";
    public const string Pro = "Store";
    public const string EmailContact = "info@app.example";
    /// <summary>
    /// Expression-bodied, so the translation lookup runs again on every read instead of being fixed
    /// once when the type loads.
    /// </summary>
    public static string GeneralErrorMessage => Libraries.i18n.Translate.Text("ErrorServerGenericPopupMessage");
    public const string AndroidAppCenter = "YOUR_APPCENTER_ANDROID_SECRET";
    
    public const string REMOTE_CONFIG_KEY = "RemoteConfigPro";
    
    public const string SubWeeklyId = "sub_weekly";
    public const string SubscriptionId = "sub_month";
    public const string SubMonthLow = "sub_month_low";
    public const string SubMonthHigh = "sub_month_high";
    public const string SubscriptionQuarterlyId = "sub_trimesterly";
    public const string SubSemiannualId = "sub_semiannual";
    public const string SubAnnualId = "sub_annual";
    public const string SubAnnualPromoId = "sub_annual_promo";
    public const string MonthGroup = "month";
    /// <summary>
    /// ModeEnv is "Store", which equals Pro, so IsDev and NoIsPro are false and IsPreOrPro is true;
    /// any ModeEnv other than the Pre or Pro value, even an unknown string, makes IsDev true.
    /// </summary>
    public static bool IsDev => !ModeEnv.Equals(Pre) && !ModeEnv.Equals(Pro);

    public static bool NoIsPro => !ModeEnv.Equals(Pro);

    public static bool IsPreOrPro => ModeEnv.Equals(Pre) || ModeEnv.Equals(Pro);
    
    public const string JourneyMakeQuiz = "journey_make_quiz";
    public const string LinkCouple = "link_couple";
    public const string NotifyPendingCouple = "notify_pending_couple";
}
