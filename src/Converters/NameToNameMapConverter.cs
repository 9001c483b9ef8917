/*
 * Builds a FormattedString that joins the bound name with the translated "Map" word, using a light
 * font for the word and a semibold font for the name. The word order depends on the language of
 * the signed-in user's culture, falling back to the device culture when there is no user. When
 * anything throws, and in ConvertBack, the result is a single span holding only the name.
 */
using System.Globalization;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Session;
using velvivan.Utils;

namespace velvivan.Converters;

/// <summary>
/// Convertidor para formatear y mostrar el nombre en una vista.
/// </summary>
public class NameToNameMapConverter : IValueConverter
{
    /// <summary>
    /// One size shared by every span, including the spacer, so the three pieces line up on one
    /// baseline.
    /// </summary>
    private const int FontSize = 21;

    /// <summary>
    /// Convierte el valor en un nuevo formato.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        try
        {
            // The user's culture is used in preference to the device culture, so a user whose
            // language differs from the device still gets their own word order.
            var cultureInfo = LocalEnv.Instance.CurrentSession.User == null ? CultureInfo.CurrentCulture : LocalEnv.Instance.CurrentSession.User.LanguageCulture;
            // For Spanish the translated word comes first, then a space, then the name; every
            // other language gets the name, a space and the lowercased translation, e.g. "Ana"
            // becomes [Ana][ ][lowercased word].
            if (cultureInfo.TwoLetterISOLanguageName == "es")
            {
                return new FormattedString
                {
                    Spans =
                    {
                        new Span
                        {
                            // The translation is kept in its own case here and lowercased only in
                            // the non-Spanish branch.
                            Text = Translate.Text("Map"),
                            FontFamily = "FrauncesLight",
                            FontSize = FontSize,
                            TextColor = ResourcesUtils.GetColorByKey("Gray900")
                        },
                        new Span
                        {
                            Text = " ",
                            FontFamily = "FrauncesLight",
                            FontSize = FontSize
                        },
                        new Span
                        {
                            Text = value?.ToString(),
                            FontFamily = "FrauncesSemiBold",
                            FontSize = FontSize,
                            TextColor = ResourcesUtils.GetColorByKey("Gray900")
                        }
                    }
                };
            }

            // Reached for any language other than Spanish.
            return new FormattedString
            {
                Spans =
                {
                    new Span
                    {
                        Text = value?.ToString(),
                        FontFamily = "FrauncesSemiBold",
                        FontSize = FontSize,
                        TextColor = ResourcesUtils.GetColorByKey("Gray900")
                    },
                    new Span
                    {
                        Text = " ",
                        FontFamily = "FrauncesLight",
                        FontSize = FontSize
                    },
                    new Span
                    {
                        Text = Translate.Text("Map").ToLower(),
                        FontFamily = "FrauncesLight",
                        FontSize = FontSize,
                        TextColor = ResourcesUtils.GetColorByKey("Gray900")
                    }
                }
            };
        }
        catch (Exception e)
        {
            // Reached when, for example, the session or user lookup throws; the fallback keeps the
            // name visible without the map word.
            LocalEnv.Instance.Log.Error("Exception in NameToNameMapConverter." +
                                        "Convert: " + e.Message);
            return new FormattedString
            {
                Spans =
                {
                    new Span
                    {
                        Text = value?.ToString(),
                        FontFamily = "FrauncesSemiBold",
                        FontSize = FontSize,
                        TextColor = ResourcesUtils.GetColorByKey("Gray900")
                    }
                }
            };
        }
    }
    /// <summary>
    /// Produces the same single name span as the error fallback, not the original string.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return new FormattedString
        {
            Spans =
                {
                    new Span
                    {
                        Text = value?.ToString(),
                        FontFamily = "FrauncesSemiBold",
                        FontSize = FontSize,
                        TextColor = ResourcesUtils.GetColorByKey("Gray900")
                    }
                }
        };
    }
}
