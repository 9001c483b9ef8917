/*
 * A control with two bindable properties that feed its named child elements: the pending flag sets
 * the Badge's visibility and the command is passed on as ButtonView's TappedCommand. Each
 * property-changed callback pushes the new value into a child, so those children must already
 * exist from InitializeComponent.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using UraniumUI.Material.Controls;

namespace velvivan.Views.Home.Templates;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NotificationIconTemplate : ContentView
{
    /// <summary>
    /// The default is false, and a property-changed callback does not run for a default value, so
    /// the Badge keeps the visibility given in the XAML until the flag first changes.
    /// </summary>
    public static readonly BindableProperty IsNotificationPendingProperty =
    BindableProperty.Create(nameof(IsNotificationPending), typeof(bool), typeof(NotificationIconTemplate), false, BindingMode.TwoWay, propertyChanged: OnIsNotificationPendingChanged);

    public bool IsNotificationPending
    {
        get => (bool)GetValue(IsNotificationPendingProperty);
        set {
            // Bindings call SetValue directly and skip this setter, so this guard and the extra
            // notification only apply when code assigns the property.
            if (IsNotificationPending == value)
                return;

            SetValue(IsNotificationPendingProperty, value);
            OnPropertyChanged(nameof(IsNotificationPending));
        }
    }

    public static readonly BindableProperty CommandProperty =
    BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(NotificationIconTemplate), null, BindingMode.OneWay, propertyChanged: OnCommandChanged);

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set {
            if (Equals(Command, value))
                return;

            SetValue(CommandProperty, value);
            OnPropertyChanged(nameof(Command));
        }
    }

    public NotificationIconTemplate()
    {
        InitializeComponent();
    }

    private static void OnIsNotificationPendingChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is NotificationIconTemplate notificationIcon && newValue is bool isNotificationPending)
        {
            notificationIcon.Badge.IsVisible = isNotificationPending;
        }
    }

    private static void OnCommandChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Setting Command to null returns here, so ButtonView keeps its previous TappedCommand.
        if (bindable is not NotificationIconTemplate notificationIcon || newValue is not ICommand tappedCommand)
            return;

        notificationIcon.ButtonView.TappedCommand = tappedCommand;
    }
}
