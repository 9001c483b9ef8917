/*
 * Exposes a notification, a command and a command parameter as bindable properties on a partial
 * control whose XAML layout InitializeComponent loads. Each setter follows the same pattern:
 * compare, store, then notify.
 */
using velvivan.Constants.Enums;
using velvivan.Models.Notification;

namespace velvivan.Views.Notfications.Templates;

public partial class NotificationItemTemplate
{
    /// <summary>
    /// Registered with no default value or change callback, so it reads null until set or bound.
    /// </summary>
    public static readonly BindableProperty UserInAppNotificationProperty =
        BindableProperty.Create(nameof(UserInAppNotification), typeof(UserInAppNotification), typeof(NotificationItemTemplate));

    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(System.Windows.Input.ICommand), typeof(NotificationItemTemplate));

    public static readonly BindableProperty CommandParameterProperty =
        BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(NotificationItemTemplate));

    public UserInAppNotification UserInAppNotification
    {
        set
        {
            // Static Equals handles null on either side. XAML bindings call SetValue directly, so
            // this check and OnPropertyChanged run only when code assigns the property.
            if (Equals(UserInAppNotification, value))
                return;
            SetValue(UserInAppNotificationProperty, value);
            // Uses the caller's member name, so listeners see UserInAppNotification.
            OnPropertyChanged();
        }
        get => (UserInAppNotification) GetValue(UserInAppNotificationProperty);
    }

    public System.Windows.Input.ICommand Command
    {
        set
        {
            if (Equals(Command, value))
                return;
            SetValue(CommandProperty, value);
            OnPropertyChanged();
        }
        get => (System.Windows.Input.ICommand) GetValue(CommandProperty);
    }

    public object CommandParameter
    {
        set
        {
            if (Equals(CommandParameter, value))
                return;
            SetValue(CommandParameterProperty, value);
            OnPropertyChanged();
        }
        // Typed object, so it is returned as stored with no cast.
        get => GetValue(CommandParameterProperty);
    }

    public NotificationItemTemplate() 
    { 
        // Builds the elements declared in the XAML; none of them exist before this call.
        InitializeComponent();
    }
}
