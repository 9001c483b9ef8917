using System.Globalization;
using Microsoft.Maui.Controls;
using velvivan.Constants.Enums;
using velvivan.Libraries.Session;

namespace velvivan.Converters;
/// <summary>
/// Convertidor para verificar si la aplicación esta adaptada para una relación
/// </summary>
public class IsCoupleAppOfCoupleConverter : IValueConverter
{
    /// Verifica si la aplicación esta adaptada para una relación
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        try {
            var validValues = new[] { 
                CoupleStateEnum.Dating, 
                CoupleStateEnum.Stable
            };
            
            // A value that cannot be cast to CoupleStateEnum ends in the catch and gives false.
            // Only Dating and Stable count as a couple.
            return value != null && validValues.Contains((CoupleStateEnum)value);
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// Devuelve el valor sin cambios.
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value;
    }
}
