/*
 * Turns a bound int into a bool that is true only above zero; null gives false.
 */
using System.Globalization;
using velvivan.Libraries.Session;

namespace velvivan.Converters;
/// <summary>
/// Convertidor para verificar si un número es positivo.
/// </summary>
public class IsPositiveNumberConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        try {
            // A value that is not a boxed int, such as a long or a string, makes the cast throw,
            // and the catch then returns the original value instead of a bool.
            return value != null && (int)value > 0;
        }
        catch (Exception e) {
            LocalEnv.Instance.Log.Error("Exception in " + nameof(IsPositiveNumberConverter) + ".Convert: " + e.Message);
            return value;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value;
    }
}
