/*
 * A templated view that exposes a theme mode and two step counts as bindable properties for its
 * XAML template to bind to. Each property setter returns early on an equal value, otherwise stores
 * it and raises a change notification.
 */
using System.Runtime.CompilerServices;

namespace velvivan.Views.Templates.Navigation;

public partial class StepsWidgetTemplate : TemplatedView
{
    /// <summary>
    /// Defaults to Light, and the OneWay mode means bindings push values into this view but not
    /// back out.
    /// </summary>
    public static readonly BindableProperty ThemeProperty = BindableProperty.Create(nameof(Theme), typeof(TopBarTemplate.ThemeMode), typeof(StepsWidgetTemplate), 
        TopBarTemplate.ThemeMode.Light,
        BindingMode.OneWay);

    public TopBarTemplate.ThemeMode Theme
    {
        get => (TopBarTemplate.ThemeMode)GetValue(ThemeProperty);
        set
        {
            // Returning early avoids writing an unchanged value and raising a redundant
            // notification.
            if (Theme == value)
                return;
            SetValue(ThemeProperty, value);
            // With no argument, the caller's member name is used, so this notifies for Theme.
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Defaults to zero. There is no validation, so negative counts are stored as given.
    /// </summary>
    public static readonly BindableProperty TotalStepsProperty = BindableProperty.Create(nameof(TotalSteps), typeof(int), typeof(StepsWidgetTemplate), 
        default(int),
        BindingMode.OneWay);

    public int TotalSteps
    {
        get => (int)GetValue(TotalStepsProperty);
        set
        {
            if (TotalSteps == value)
                return;
            SetValue(TotalStepsProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Nothing relates this to TotalSteps, so a value above the total is accepted unchanged.
    /// </summary>
    public static readonly BindableProperty ActualStepsProperty = BindableProperty.Create(nameof(ActualSteps), typeof(int), typeof(StepsWidgetTemplate), 
        default(int),
        BindingMode.OneWay);

    public int ActualSteps
    {
        get => (int)GetValue(ActualStepsProperty);
        set
        {
            if (ActualSteps == value)
                return;
            SetValue(ActualStepsProperty, value);
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// Loads the XAML-defined template for this view.
    /// </summary>
    public StepsWidgetTemplate() => InitializeComponent();
}
