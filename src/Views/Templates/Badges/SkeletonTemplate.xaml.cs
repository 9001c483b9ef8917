/*
 * A templated badge view that exposes seven bindable properties: a light or dark theme, text, icon
 * image, icon text, an icon background colour kept as a string, a command and its parameter. Each
 * property has a CLR wrapper whose setter returns early when the new value equals the current one,
 * otherwise stores it with SetValue and raises a change notification. XAML bindings write through
 * SetValue directly, so those setter guards only run when code assigns the properties.
 */
using System.Windows.Input;

namespace velvivan.Views.Templates.Badges;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SkeletonTemplate : TemplatedView
{
    /// <summary>
    /// Theme uses this enum and starts as Light, the default given when ThemeProperty is
    /// registered.
    /// </summary>
    public enum ThemeMode
    {
        Light,
        Dark
    }

    /// <summary>
    /// Every property here is registered as TwoWay, so a binding also copies changes made on this
    /// view back to its source; all except Theme default to null.
    /// </summary>
    public static readonly BindableProperty ThemeProperty = BindableProperty.Create(
        nameof(Theme), typeof(ThemeMode), typeof(SkeletonTemplate), defaultValue: ThemeMode.Light, defaultBindingMode: BindingMode.TwoWay);
    public static readonly BindableProperty TextProperty = BindableProperty.Create(
        nameof(Text), typeof(string), typeof(SkeletonTemplate), defaultBindingMode: BindingMode.TwoWay);
    public static readonly BindableProperty IconImageProperty = BindableProperty.Create(
        nameof(IconImage), typeof(string), typeof(SkeletonTemplate), defaultBindingMode: BindingMode.TwoWay);
    public static readonly BindableProperty IconTextProperty = BindableProperty.Create(
        nameof(IconText), typeof(string), typeof(SkeletonTemplate), defaultBindingMode: BindingMode.TwoWay);
    public static readonly BindableProperty SkeletonIconBackgroundColorProperty = BindableProperty.Create(
        nameof(SkeletonIconBackgroundColor), typeof(string), typeof(SkeletonTemplate), defaultBindingMode: BindingMode.TwoWay);


    public static readonly BindableProperty CommandProperty = BindableProperty.Create(
        nameof(Command), typeof(ICommand), typeof(SkeletonTemplate), defaultBindingMode: BindingMode.TwoWay);
    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
        nameof(CommandParameter), typeof(object), typeof(SkeletonTemplate), defaultBindingMode: BindingMode.TwoWay);

    public ThemeMode Theme
    {
        get => (ThemeMode)GetValue(ThemeProperty);
        set
        {
            // Enum values compare by value, so assigning the current theme does nothing.
            if (Theme == value) return;
            SetValue(ThemeProperty, value);
            // With no argument, OnPropertyChanged takes the caller's member name, here "Theme".
            OnPropertyChanged();
        }
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set
        {
            // string.Equals is ordinal and treats two nulls as equal, so assigning null over null
            // is also skipped.
            if (string.Equals(Text, value)) return;
            SetValue(TextProperty, value);
            OnPropertyChanged();
        }
    }

    public string IconImage
    {
        get => (string)GetValue(IconImageProperty);
        set
        {
            if (string.Equals(IconImage, value)) return;
            SetValue(IconImageProperty, value);
            OnPropertyChanged();
        }
    }

    public string IconText
    {
        get => (string)GetValue(IconTextProperty);
        set
        {
            if (string.Equals(IconText, value)) return;
            SetValue(IconTextProperty, value);
            OnPropertyChanged();
        }
    }

    public string SkeletonIconBackgroundColor
    {
        get => (string)GetValue(SkeletonIconBackgroundColorProperty);
        set
        {
            if (string.Equals(SkeletonIconBackgroundColor, value)) return;
            SetValue(SkeletonIconBackgroundColorProperty, value);
            OnPropertyChanged();
        }
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set
        {
            // object.Equals uses reference equality unless the command type overrides Equals.
            if (object.Equals(Command, value)) return;
            SetValue(CommandProperty, value);
            OnPropertyChanged();
        }
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set
        {
            if (object.Equals(CommandParameter, value)) return;
            SetValue(CommandParameterProperty, value);
            OnPropertyChanged();
        }
    }

    public SkeletonTemplate()
    {
        // Loads the XAML, which is compiled at build time because of the XamlCompilation
        // attribute.
        InitializeComponent();
    }
}
