/*
 * A reusable map button control that exposes its state, title, color string, command and command
 * parameter as bindable properties, so XAML can bind to them. Every setter returns early when the
 * new value equals the current one; otherwise it stores the value with SetValue and calls
 * OnPropertyChanged. Dispose clears only the command.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace velvivan.Views.Templates.Buttons;
    
public partial class SimpleMapTemplate : IDisposable
{
    /// <summary>
    /// States the button can take; Available is the default for Type.
    /// </summary>
    public enum ButtonType
    {
        Available,
        Blocked,
        PremiumBlocked
    }

    public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(ButtonType), typeof(SimpleMapTemplate), ButtonType.Available);
    public ButtonType Type 
    { 
        get => (ButtonType)GetValue(TypeProperty);
        set
        {
            if (Type == value)
            {
                return;
            }
            SetValue(TypeProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(SimpleMapTemplate));
    public string Title 
    { 
        get => (string)GetValue(TitleProperty);
        set
        {
            if (Title == value)
            {
                return;
            }
            SetValue(TitleProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The color is kept as a string, not a Color, and defaults to "#FFD755" when never set.
    /// </summary>
    public static readonly BindableProperty PrimaryColorProperty = BindableProperty.Create(nameof(PrimaryColor), typeof(string), typeof(SimpleMapTemplate), "#FFD755");
    public string PrimaryColor 
    { 
        get => (string)GetValue(PrimaryColorProperty);
        set
        {
            if (PrimaryColor == value)
            {
                return;
            }
            SetValue(PrimaryColorProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SimpleMapTemplate));
    public ICommand Command 
    { 
        get => (ICommand)GetValue(CommandProperty);
        set
        {
            // The static Equals handles null on either side, so assigning null when Command is
            // already null returns early.
            if (Equals(Command, value))
            {
                return;
            }
            SetValue(CommandProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(SimpleMapTemplate));
    public object? CommandParameter 
    { 
        get => GetValue(CommandParameterProperty);
        set
        {
            // Same null-aware comparison as Command; two equal boxed values count as unchanged.
            if (Equals(CommandParameter, value))
            {
                return;
            }
            SetValue(CommandParameterProperty, value);
            OnPropertyChanged();
        }
    }

    public SimpleMapTemplate()
    {
        // Builds the control from its XAML markup.
        InitializeComponent();
    }
    public void Dispose()
    {
        // Goes through the setter, so a change notification is raised unless Command was already
        // null.
        Command = null;
    }
}
