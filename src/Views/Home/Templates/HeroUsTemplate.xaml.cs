/*
 * Defines a templated view with three bindable properties, a user model and two commands, so a
 * page can bind its data and actions into the control's template. Each property wrapper reads
 * through GetValue and, on set, returns early for an equal value, otherwise calls SetValue and
 * then raises the property change.
 */
using System.Windows.Input;
using velvivan.Models.User;
using velvivan.Views.Templates.Avatars;
using velvivan.Views.Templates.Base;
using static velvivan.Views.Templates.Avatars.SingleTemplate;
using VisibilityConverter = Microsoft.Maui.Controls.VisualElement.VisibilityConverter;

namespace velvivan.Views.Home.Templates;

public partial class HeroUsTemplate : Microsoft.Maui.Controls.TemplatedView
{
    /// <summary>
    /// Registered with no default value or change callback, so User stays null until something
    /// binds or sets it.
    /// </summary>
    public static readonly BindableProperty UserProperty =
        BindableProperty.Create(nameof(User), typeof(UserModel), typeof(HeroUsTemplate));

    public HeroUsTemplate()
    {
        // Loads the XAML markup before any property is used.
        InitializeComponent();
    }

    public UserModel User
    {
        get => (UserModel)GetValue(UserProperty);
        set
        {
            // Compares through object.Equals, so an equal but distinct UserModel is never stored.
            if (Equals(User, value))
            {
                return;
            }

            SetValue(UserProperty, value);
            OnPropertyChanged(nameof(User));
        }
    }


    public static readonly BindableProperty AddPhotoCommandProperty =
        BindableProperty.Create(nameof(AddPhotoCommand), typeof(ICommand), typeof(HeroUsTemplate));

    public ICommand AddPhotoCommand
    {
        get => (ICommand)GetValue(AddPhotoCommandProperty);
        set
        {
            // Commands compare by reference unless their type overrides Equals, so assigning the
            // same instance again does nothing.
            if (Equals(AddPhotoCommand, value))
            {
                return;
            }

            SetValue(AddPhotoCommandProperty, value);
            OnPropertyChanged(nameof(AddPhotoCommand));
        }
    }

    public static readonly BindableProperty LinkPartnerCommandProperty =
        BindableProperty.Create(nameof(LinkPartnerCommand), typeof(ICommand), typeof(HeroUsTemplate));

    public ICommand LinkPartnerCommand
    {
        get => (ICommand)GetValue(LinkPartnerCommandProperty);
        set
        {
            if (Equals(LinkPartnerCommand, value))
            {
                return;
            }

            SetValue(LinkPartnerCommandProperty, value);
            OnPropertyChanged(nameof(LinkPartnerCommand));
        }
    }
}
