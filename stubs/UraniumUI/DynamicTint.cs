// Stand-in for UraniumUI's DynamicTint: the attached BackgroundColorOpacity that visual states set on a ButtonView.
[assembly: XmlnsDefinition("http://schemas.enisn-projects.io/dotnet/maui/uraniumui", "UraniumUI")]

namespace UraniumUI;

public static class DynamicTint
{
    public static readonly BindableProperty BackgroundColorOpacityProperty = BindableProperty.CreateAttached("BackgroundColorOpacity", typeof(double), typeof(DynamicTint), 1d);

    public static double GetBackgroundColorOpacity(BindableObject view) => (double)view.GetValue(BackgroundColorOpacityProperty);

    public static void SetBackgroundColorOpacity(BindableObject view, double value) => view.SetValue(BackgroundColorOpacityProperty, value);
}
