/*
 * Code-behind for a MAUI templated button. Each setting is a BindableProperty so XAML can bind and
 * style it. Each CLR wrapper reads through GetValue, writes through SetValue only when the value
 * differs, then calls OnPropertyChanged, which reports the wrapper's own name. Type picks one of
 * five looks, the colours are hex strings, Command and CommandParameter carry the action, and
 * Dispose clears the command.
 */
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace velvivan.Views.Templates.Buttons;

public partial class MapTemplate : IDisposable
{
    /// <summary>
    /// Read through Type; a control whose Type was never set reads as Available, the registered
    /// default.
    /// </summary>
    public enum ButtonType
    {
        Available,
        Blocked,
        PremiumBlocked,
        HomeCard,
        MapPage
    }

    /// <summary>
    /// XAML bindings and styles write these properties with SetValue directly, so the equality
    /// checks and OnPropertyChanged calls in the wrappers below run only when code assigns the CLR
    /// property.
    /// </summary>
    public static readonly BindableProperty TypeProperty =
        BindableProperty.Create(nameof(Type), typeof(ButtonType), typeof(MapTemplate), defaultValue: ButtonType.Available);

    public static readonly BindableProperty IsDisabledProperty =
        BindableProperty.Create(nameof(IsDisabled), typeof(bool), typeof(MapTemplate), false);
    

    public static readonly BindableProperty TitleTextProperty =
        BindableProperty.Create(nameof(TitleText), typeof(string), typeof(MapTemplate), default(string));

    public static readonly BindableProperty SubtitleProperty =
        BindableProperty.Create(nameof(Subtitle), typeof(string), typeof(MapTemplate), default(string));
    
    /// <summary>
    /// Colours are stored as plain strings, not Color values, and nothing here validates a new
    /// value before it reaches the template.
    /// </summary>
    public static readonly BindableProperty PrimaryColorProperty =
        BindableProperty.Create(nameof(PrimaryColor), typeof(string), typeof(MapTemplate), defaultValue: "#FFD755");

    public static readonly BindableProperty SecondaryColorProperty =
        BindableProperty.Create(nameof(SecondaryColor), typeof(string), typeof(MapTemplate), defaultValue: "#FFAD6C");

    public static readonly BindableProperty IsVisibleCircleProperty =
        BindableProperty.Create(nameof(IsVisibleCircle), typeof(bool), typeof(MapTemplate), defaultValue: true);

    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(MapTemplate), default(ICommand));

    public static readonly BindableProperty CommandParameterProperty =
        BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(MapTemplate), default(object));


    public ButtonType Type
    {
        get => (ButtonType)GetValue(TypeProperty);
        set
        {
            if (Type == value)
                return;

            SetValue(TypeProperty, value);
            OnPropertyChanged();
        }
    }

    public bool IsDisabled
    {
        get => (bool)GetValue(IsDisabledProperty);
        set
        {
            if (IsDisabled == value)
                return;

            SetValue(IsDisabledProperty, value);
            OnPropertyChanged();
        }
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set
        {
            // The static object.Equals is null-safe. Unless the command type overrides Equals, it
            // compares references, so a new instance of an equivalent command still counts as a
            // change.
            if (Equals(Command, value))
                return;

            SetValue(CommandProperty, value);
            OnPropertyChanged();
        }
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set
        {
            if (Equals(CommandParameter, value))
                return;

            SetValue(CommandParameterProperty, value);
            OnPropertyChanged();
        }
    }

    public string TitleText
    {
        get => (string)GetValue(TitleTextProperty);
        set
        {
            // Static string.Equals compares ordinally and treats two nulls as equal, so assigning
            // null to an unset title does nothing.
            if (string.Equals(TitleText, value))
                return;

            SetValue(TitleTextProperty, value);
            OnPropertyChanged();
        }
    }

    public string Subtitle
    {
        get => (string)GetValue(SubtitleProperty);
        set
        {
            if (string.Equals(Subtitle, value))
                return;

            SetValue(SubtitleProperty, value);
            OnPropertyChanged();
        }
    }

    public string PrimaryColor
    {
        get => (string)GetValue(PrimaryColorProperty);
        set
        {
            if (string.Equals(PrimaryColor, value))
                return;

            SetValue(PrimaryColorProperty, value);
            OnPropertyChanged();
        }
    }

    public string SecondaryColor
    {
        get => (string)GetValue(SecondaryColorProperty);
        set
        {
            if (string.Equals(SecondaryColor, value))
                return;

            SetValue(SecondaryColorProperty, value);
            OnPropertyChanged();
        }
    }

    public bool IsVisibleCircle
    {
        get => (bool)GetValue(IsVisibleCircleProperty);
        set
        {
            if (IsVisibleCircle == value)
                return;

            SetValue(IsVisibleCircleProperty, value);
            OnPropertyChanged();
        }
    }


    /// <summary>
    /// Loads the XAML half of this partial class; it must run before any named element of the
    /// template is used.
    /// </summary>
    public MapTemplate() => InitializeComponent();

    /// <summary>
    /// Goes through the setter, so it returns early when Command is already null. Otherwise it
    /// drops the control's reference to the command. The null! only silences the nullable warning.
    /// </summary>
    public void Dispose() => Command = null!;
}
