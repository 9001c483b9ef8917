/*
 * Provides a templated view for the partner-linking screens whose bindable properties let a host
 * page pick a display mode, pass the user and flag, and supply commands. Switch_Toggled receives a
 * switch's Toggled event and forwards the new on/off value to ChangeNotificationStatusCommand. Any
 * exception raised there is reported to App Center Crashes and written to the session log instead
 * of propagating.
 */
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using Prism.Commands;
using System;
using System.Windows.Input;
using velvivan.Libraries.Session;
using velvivan.Models.User;

namespace velvivan.Views.LinkPartner.Templates;

public partial class ContentLinkPartnerTemplate : TemplatedView
{
    /// <summary>
    /// Values are set through Type, and a new view starts in LinkPartner mode.
    /// </summary>
    public enum TypeMode
    {
        LinkPartner,
        LinkPartnerSuccess,
        NotificationSettings
    }

    public static readonly BindableProperty TypeProperty = BindableProperty.Create (nameof (Type), typeof (TypeMode), typeof (ContentLinkPartnerTemplate), TypeMode.LinkPartner);

    /// <summary>
    /// This binds TwoWay by default, so a change made inside the view flows back to the bound
    /// source without the binding naming a mode.
    /// </summary>
    public static readonly BindableProperty IsSendNotificationProperty = BindableProperty.Create (nameof (IsSendNotification), typeof (bool), typeof (ContentLinkPartnerTemplate), false, BindingMode.TwoWay);

    public static readonly BindableProperty ChangeNotificationStatusCommandProperty = BindableProperty.Create (nameof (ChangeNotificationStatusCommand), typeof (DelegateCommand<object>), typeof (ContentLinkPartnerTemplate));

    public static readonly BindableProperty IsFromRegisterProperty = BindableProperty.Create (nameof (IsFromRegister), typeof (bool), typeof (ContentLinkPartnerTemplate), false);

    public static readonly BindableProperty CommandProperty = BindableProperty.Create (nameof (Command), typeof (ICommand), typeof (ContentLinkPartnerTemplate));

    public static readonly BindableProperty UserProperty = BindableProperty.Create (nameof (User), typeof (UserModel), typeof (ContentLinkPartnerTemplate));

    public TypeMode Type
    {
        get { return (TypeMode)GetValue (TypeProperty); }
        set
        {
            // Bindings set values through SetValue directly, so these setter guards and the extra
            // OnPropertyChanged run only when the property is assigned from code.
            if (Type == value)
            {
                return;
            }

            SetValue (TypeProperty, value);

            OnPropertyChanged (nameof (Type));
        }
    }

    public bool IsSendNotification
    {
        get { return (bool)GetValue (IsSendNotificationProperty); }
        set
        {
            if (IsSendNotification == value)
            {
                return;
            }

            SetValue (IsSendNotificationProperty, value);

            OnPropertyChanged (nameof (IsSendNotification));
        }
    }

    public DelegateCommand<object> ChangeNotificationStatusCommand
    {
        get { return (DelegateCommand<object>)GetValue (ChangeNotificationStatusCommandProperty); }
        set
        {
            // object.Equals handles null on either side, so assigning null over a null command
            // returns here.
            if (object.Equals (ChangeNotificationStatusCommand, value))
            {
                return;
            }

            SetValue (ChangeNotificationStatusCommandProperty, value);

            OnPropertyChanged (nameof (ChangeNotificationStatusCommand));
        }
    }

    public bool IsFromRegister
    {
        get { return (bool)GetValue (IsFromRegisterProperty); }
        set
        {
            if (IsFromRegister == value)
            {
                return;
            }

            SetValue (IsFromRegisterProperty, value);

            OnPropertyChanged (nameof (IsFromRegister));
        }
    }

    public ICommand Command
    {
        get { return (ICommand)GetValue (CommandProperty); }
        set
        {
            if (object.Equals (Command, value))
            {
                return;
            }

            SetValue (CommandProperty, value);

            OnPropertyChanged (nameof (Command));
        }
    }

    public UserModel User
    {
        get { return (UserModel)GetValue (UserProperty); }
        set
        {
            if (object.Equals (User, value))
            {
                return;
            }

            SetValue (UserProperty, value);

            OnPropertyChanged (nameof (User));
        }
    }

    public ContentLinkPartnerTemplate ()
    {
        // Loads the XAML. The template's controls, including the switch wired to Switch_Toggled,
        // exist only after this call.
        InitializeComponent ();
    }

    void Switch_Toggled (object sender, ToggledEventArgs e)
    {
        try
        {
            if (sender is null)
            {
                return;
            }

            // e.Value is the switch's new state, boxed to match the command's object parameter. If
            // no command is bound, this call throws and the catch below handles it.
            ChangeNotificationStatusCommand.Execute (e.Value);
        }
        catch (Exception exception)
        {
            // The exception is reported and logged, then swallowed. Nothing sets the switch back,
            // so it keeps its new position.
            Crashes.TrackError (exception);

            LocalEnv.Instance.Log.Error ($"Error in {nameof (ContentLinkPartnerTemplate)}: {exception.Message}");
        }
    }
}
