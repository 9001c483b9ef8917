/*
 * A reusable MAUI content view for entering a couple code. It exposes four bindable properties
 * (text, placeholder, command and a wrong-code flag) so a parent page can bind values into it.
 * Each CLR wrapper forwards to GetValue or SetValue on its static BindableProperty.
 */
using System.Windows.Input;
using UraniumUI.Material.Controls;

namespace velvivan.Views.LinkPartner.Templates;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class EnterCoupleCodeTemplate : ContentView
{
    /// <summary>
    /// No binding mode is given, so bindings default to OneWay and a parent does not get typed text
    /// back unless it asks for TwoWay.
    /// </summary>
    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(EnterCoupleCodeTemplate));

    public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(EnterCoupleCodeTemplate));

    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EnterCoupleCodeTemplate));

    /// <summary>
    /// Starts false, so the view begins in the not-wrong state.
    /// </summary>
    public static readonly BindableProperty WrongCodeProperty = BindableProperty.Create(nameof(WrongCode), typeof(bool), typeof(EnterCoupleCodeTemplate), defaultValue: false);

    public string Text
    {
        get => (string)GetValue(TextProperty);
        // Bindings set the value through SetValue directly, so this equality check and the extra
        // notification run only when code assigns the property.
        set
        {
            if (Equals(Text, value))
                return;
            SetValue(TextProperty, value);
            OnPropertyChanged();
        }
    }

    public string Placeholder
    {
        get => (string)GetValue(PlaceholderProperty);
        set
        {
            if (Equals(Placeholder, value))
                return;
            SetValue(PlaceholderProperty, value);
            OnPropertyChanged();
        }
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set
        {
            if (Equals(Command, value))
                return;
            SetValue(CommandProperty, value);
            OnPropertyChanged();
        }
    }

    public bool WrongCode
    {
        get => (bool)GetValue(WrongCodeProperty);
        set
        {
            if (WrongCode == value)
                return;
            SetValue(WrongCodeProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Builds the compiled XAML tree.
    /// </summary>
    public EnterCoupleCodeTemplate() => InitializeComponent();
}
