/*
 * Defines a XAML-compiled templated view exposing Size, Avatar, BorderColor and IsDisabled as
 * bindable properties that can be set or bound from XAML. Each CLR setter returns early on an
 * equal value, otherwise writes through SetValue and then calls OnPropertyChanged, which takes the
 * setter's property name from the caller. The constructor loads the compiled markup.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
namespace velvivan.Views.Templates.Avatars;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SingleTemplate : TemplatedView
{
    public SizeMode Size
    {
        get => (SizeMode)GetValue(SizeProperty);
        set
        {
            // Returning early on an equal value means an unchanged assignment raises no
            // OnPropertyChanged call.
            if (Size == value)
                return;

            SetValue(SizeProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty SizeProperty = BindableProperty.Create(
        propertyName: nameof(Size),
        returnType: typeof(SizeMode),
        declaringType: typeof(SingleTemplate),
        defaultValue: SizeMode.Size120);

    public string Avatar
    {
        get => (string)GetValue(AvatarProperty);
        set
        {
            // The ordinal comparison treats case-only differences as a change. Two nulls compare
            // equal, so they skip the update.
            if (string.Equals(Avatar, value, StringComparison.Ordinal))
                return;

            SetValue(AvatarProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// With a null default, Avatar reads null until it is assigned.
    /// </summary>
    public static readonly BindableProperty AvatarProperty = BindableProperty.Create(
        propertyName: nameof(Avatar),
        returnType: typeof(string),
        declaringType: typeof(SingleTemplate),
        defaultValue: null);

    public Color BorderColor
    {
        get => (Color)GetValue(BorderColorProperty);
        set
        {
            // The static object.Equals accepts nulls on either side, so assigning null over a null
            // border colour does nothing.
            if (Equals(BorderColor, value))
                return;

            SetValue(BorderColorProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
        propertyName: nameof(BorderColor),
        returnType: typeof(Color),
        declaringType: typeof(SingleTemplate),
        defaultValue: Colors.White);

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

    public static readonly BindableProperty IsDisabledProperty = BindableProperty.Create(
        propertyName: nameof(IsDisabled),
        returnType: typeof(bool),
        declaringType: typeof(SingleTemplate),
        defaultValue: false);

    /// <summary>
    /// The members run from largest to smallest. Size120 is 0, so the property default matches
    /// default(SizeMode).
    /// </summary>
    public enum SizeMode
    {
        Size120 = 0,
        Size96 = 1,
        Size80 = 2,
        Size48 = 3,
        Size40 = 4,
        Size32 = 5,
        Size16 = 6,
    }

    public SingleTemplate()
    {
        // This builds the members declared in this class's compiled XAML.
        InitializeComponent();
    }
}
