/*
 * Splits a bound string into a FormattedString in which each URL found by a regular expression
 * becomes an underlined, italic, blue span that opens the system browser when tapped. The plain
 * text before, between and after the links is kept in ordinary spans. Null passes through, and on
 * an exception the original string is returned.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Maui.ApplicationModel;
using velvivan.Libraries.Session;
using Span = Microsoft.Maui.Controls.Span;

namespace velvivan.Converters;
/// <summary>
/// Convertidor de cadenas de texto a comandos de URL.
/// </summary>
public class StringToUrlCommandConverter : IValueConverter
{
    /// Convierte una cadena de texto en un comando de URL.
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null) {
            return value;
        }
        
        var text = (string) value;

        try {
            var rx = new Regex(@"((http|ftp|https):\/\/[\w\-_]+(\.[\w\-_]+)+([\w\-\.,@?^=%&:/~\+#]*[\w\-\@?^=%&/~\+#])?)");
            var matches = rx.Matches(text);
            var formattedString = new FormattedString();
            // Index just past the previous match; the text from here to the next match is the
            // plain text between them.
            var startPos = 0;

            // Iterar a través de las coincidencias
            foreach (Match match in matches) {
                // Texto hasta la coincidencia
                var span = text.Substring(startPos, match.Index - startPos);
                // Skipped when a link starts the text or directly follows another link, so no
                // empty spans are added.
                if (!string.IsNullOrEmpty(span)) {
                    var normalTextSpan = new Span {
                        Text = span,
                        FontSize = 15,
                        FontFamily = "SatoshiMedium"
                    };

                    formattedString.Spans.Add(normalTextSpan);
                }

                // Enlace
                var url = match.Value;
                // Every URL found is written to the info log each time the converter runs.
                LocalEnv.Instance.Log.Info("URL: " + url);
                var urlSpan = new Span {
                    Text = url,
                    TextColor = Color.FromArgb("#261fee"),
                    TextDecorations = TextDecorations.Underline,
                    FontAttributes = FontAttributes.Italic,
                    FontSize = 15,
                    FontFamily = "SatoshiMedium"
                };

                // url is declared inside the loop, so each tap command captures its own link
                // rather than the last one.
                urlSpan.GestureRecognizers.Add(new TapGestureRecognizer {
                    Command = new Command(async () => {
                        LocalEnv.Instance.Log.Info("Opening URL: " + url);
                        await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
                    })
                });

                formattedString.Spans.Add(urlSpan);

                // Actualizar posición inicial
                startPos = match.Index + match.Length;
            }

            // Texto después de la última coincidencia
            if (startPos < text.Length) {
                var lastText = text.Substring(startPos);
                var normalTextSpan = new Span {
                    Text = lastText,
                    FontSize = 15,
                    FontFamily = "SatoshiMedium"
                };

                formattedString.Spans.Add(normalTextSpan);
            }

            return formattedString;
        }
        catch (Exception e) {
            // The raw string is returned, so the label still shows the text, only without links.
            LocalEnv.Instance.Log.Error("Error in " + nameof(StringToUrlCommandConverter) + ": " + e.Message);
            return value;
        }
    }

    /// Devuelve el valor sin cambios.
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value;
    }
}
