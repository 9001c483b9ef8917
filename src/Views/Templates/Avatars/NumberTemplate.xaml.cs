/*
 * Templated MAUI view with two bindable properties, an avatar string and an activity count, whose
 * setters return early on an unchanged value and otherwise store it and raise a change
 * notification.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;

namespace velvivan.Views.Templates.Avatars;

public partial class NumberTemplate : TemplatedView
{
    /// <summary>
    /// Defaults to null, so the getter returns null until a value is set.
    /// </summary>
    public static readonly BindableProperty CoupleAvatarProperty = BindableProperty.Create(nameof(CoupleAvatar), typeof(string), typeof(NumberTemplate), null);
    public string CoupleAvatar
    {
        get
        {
            return (string)GetValue(CoupleAvatarProperty);
        }
        set
        {
            // Static object.Equals also treats two nulls as equal, so setting null over null
            // returns here.
            if (Equals(CoupleAvatar, value))
            {
                return;
            }

            SetValue(CoupleAvatarProperty, value);
            OnPropertyChanged(nameof(CoupleAvatar));
        }
    }

    /// <summary>
    /// Defaults to 0.
    /// </summary>
    public static readonly BindableProperty ActivitiesNumberProperty = BindableProperty.Create(nameof(ActivitiesNumber), typeof(int), typeof(NumberTemplate), 0);
    public int ActivitiesNumber
    {
        get
        {
            return (int)GetValue(ActivitiesNumberProperty);
        }
        set
        {
            if (ActivitiesNumber == value)
            {
                return;
            }

            SetValue(ActivitiesNumberProperty, value);
            OnPropertyChanged(nameof(ActivitiesNumber));
        }
    }
    public NumberTemplate()
    {
        // Loads the XAML markup that pairs with this partial class.
        InitializeComponent();
    }
}
