// Stand-in for CommunityToolkit.Maui.Converters: the value converters App.xaml declares.
using System.Collections;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Converters;

/// <summary>
/// ConvertBack returns Binding.DoNothing here; the toolkit's one-way converters throw
/// NotSupportedException instead.
/// </summary>
public abstract class OneWayConverter : IValueConverter
{
    public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

    // A two-way binding (the app's templates default to TwoWay) writes back through here: nothing goes back.
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
}

public class InvertedBoolConverter : IValueConverter
{
    /// <summary>
    /// Anything but false, null included, gives false; the toolkit's converter takes only bool
    /// values.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is false;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value is false;
}

public class IsNotNullConverter : OneWayConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is not null;
}

public class IsStringNullOrEmptyConverter : OneWayConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => string.IsNullOrEmpty(value as string);
}

public class IsStringNotNullOrEmptyConverter : OneWayConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !string.IsNullOrEmpty(value as string);
}

public class IsStringNotNullOrWhiteSpaceConverter : OneWayConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !string.IsNullOrWhiteSpace(value as string);
}

public class IsListNotNullOrEmptyConverter : OneWayConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is IEnumerable list && list.GetEnumerator().MoveNext();
}

public class IsListNullOrEmptyConverter : OneWayConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        !(value is IEnumerable list && list.GetEnumerator().MoveNext());
}
