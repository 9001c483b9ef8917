using System.Globalization;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Graphics;

namespace velvivan.Converters;

/// <summary>
/// Convertidor de cadena de caracteres a color.
/// </summary>
public class StringToColorConverter : IValueConverter
{
    /// <summary>
    /// Convierte una cadena de caracteres en un color.
    /// </summary>
    /// <param name="value">El valor de la cadena de caracteres.</param>
    /// <param name="targetType">El tipo objetivo de la conversión.</param>
    /// <param name="parameter">Parámetro de la conversión.</param>
    /// <param name="culture">La cultura de formato de la conversión.</param>
    /// <returns>El color convertido.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var color = Colors.Black;

        // A null, non-string or empty value falls back to black.
        if (value is not string hex || string.IsNullOrEmpty(hex))
        {
            return color;
        }
        try
        {
            // A leading '#' is added when it is missing, so "FF0000" and "#FF0000" give the same
            // colour. Text that cannot be parsed is reported to App Center and stays black.
            color = Color.FromArgb(hex[0] != '#' ? $"#{hex}" : hex);
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            return color;
        }

        return color;
    }

    /// <summary>
    /// Devuelve siempre el color blanco.
    /// </summary>
    /// <param name="value">El valor del color.</param>
    /// <param name="targetType">El tipo objetivo de la conversión.</param>
    /// <param name="parameter">Parámetro de la conversión.</param>
    /// <param name="culture">La cultura de formato de la conversión.</param>
    /// <returns>El color blanco.</returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // This does not reverse Convert. It always returns white.
        return Colors.White;
    }
}
