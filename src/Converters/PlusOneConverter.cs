/*
 * Shows a bound int increased by one, for example an index 0 displayed as 1. Null passes through,
 * and a value that is not a boxed int is returned unchanged after the error is reported.
 */
using System.Globalization;
using Microsoft.AppCenter.Crashes;
using velvivan.Libraries.Session;

namespace velvivan.Converters;
/// <summary>
/// Convertidor para sumar uno a un entero.
/// </summary>
public class PlusOneConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        try {
            return value == null ? value : (int)value + 1;
        }
        catch (Exception ex) {
            // The error goes both to App Center crash reporting and to the local log, which
            // records it at Info level.
            Crashes.TrackError(ex);
            LocalEnv.Instance.Log.Info("Error in " + nameof(PlusOneConverter) + ": " + ex.Message);
            return value;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value;
    }
}
