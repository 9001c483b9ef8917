/*
 * Inserts the bound plan name, lowercased, into the translated "PlanPrice" format string, then
 * title-cases the whole result using the device culture. Null passes through unchanged.
 */
using System.Globalization;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Session;

namespace velvivan.Converters;
/// <summary>
/// Convertidor para formatear el nombre de un plan.
/// </summary>
public class PlanNameConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        try {
            if (value == null) {
                return value;
            }
            
            // A non-string value makes this cast throw; the catch logs it and returns the value
            // unchanged.
            var val = (string) value;
            val = string.Format(Translate.Text("PlanPrice"), val.ToLower());
            // Lowercasing first lets ToTitleCase capitalise the name even when it arrives in upper
            // case, e.g. "PREMIUM" becomes "Premium".
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(val);
        }
        catch (Exception e) {
            LocalEnv.Instance.Log.Error("Exception in " + nameof(PlanNameConverter) + ".Convert: " + e.Message);
            return value;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value;
    }
}
