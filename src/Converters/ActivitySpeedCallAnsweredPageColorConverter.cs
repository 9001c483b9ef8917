/*
 * Chooses the colour for one answer option from three bound values: the correct option ids, the
 * ids the user selected, and the option itself. The three brush resources are read once from the
 * application resources and reused on later calls. A correct option the user picked is shown in
 * green, a correct option the user missed in red, and every other case in gray.
 */
using System.Globalization;
using velvivan.Libraries.Session;
using velvivan.Models.Activities;

namespace velvivan.Converters;
/// <summary>
/// Convertidor para determinar si una opción es correcta o incorrecta en la llamada de voz.
/// </summary>
public class ActivitySpeedCallAnsweredPageColorConverter : IMultiValueConverter
{
    /// <summary>
    /// Stays false while Application.Current is null, so loading is retried on each call until the
    /// application is available; a resource key that is missing leaves its field null.
    /// </summary>
    private bool _loadColors = false;
    private object _green;
    private object _red;
    private object _gray;

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        try {
            if (values == null) {
                return null;
            }

            if (!_loadColors && Application.Current != null) {
                Application.Current.Resources.TryGetValue("Gray400", out _gray);
                Application.Current.Resources.TryGetValue("Success500", out _green);                    
                Application.Current.Resources.TryGetValue("Error500", out _red);
                _loadColors = true;
            }

            // If values holds fewer than three items, the index access throws and the catch
            // returns null; items of the wrong type return gray instead.
            if (values[0] is not List<int> rightOptionIds || values[1] is not List<int> selectedOptionIds || values[2] is not OptionsModel option) {
                return _gray;
            }

            var id = option.Id;

            // With rightOptionIds {2,5}, selectedOptionIds {5}: option 5 gives green, option 2
            // gives red, and option 7, or an option whose Id is null, gives gray.
            if (id != null) {
                if (rightOptionIds.Contains(id.Value)) {
                    return selectedOptionIds.Contains(id.Value) ? _green : _red;
                }
            }

            return _gray;
        }
        catch (Exception e)
        {
            LocalEnv.Instance.Log.Error("Exception in " + nameof(ActivitySpeedCallAnsweredPageColorConverter) + ".Convert: " + e.Message);
            return null;
        }
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        // No se implementa ConvertBack, ya que este convertidor solo es para mostrar datos.
        return null;
    }
}
