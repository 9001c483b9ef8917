using velvivan.Libraries.i18n;

namespace velvivan.Constants;

/// <summary>
/// Texts of the generic error popup, in the user's language.
/// </summary>
public static class SystemDialogs
{
    public static string GeneralErrorTitle => Translate.Text("ErrorServerGenericPopupTitle");
    public static string GetSectionFailed => Translate.Text("ErrorServerGenericPopupMessage");
}
