/*
 * A templated view that stores a caption's settings: its type, light or dark theme, text, image
 * string and background color. Each value is a bindable property with a default and two-way
 * binding. Each setter returns early when the new value equals the current one; otherwise it
 * stores the value and raises a property-changed notification.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace velvivan.Views.Templates.Base;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CaptionTemplate : TemplatedView
{
    #region Enum
    public enum CaptionTypes
    {
        SingleLine,
        Multiline,
        Indication
    }
    public enum ThemeMode
    {
        Light,
        Dark
    }
    #endregion

    public CaptionTemplate()
    {
        // Loads the compiled XAML layout for this view.
        InitializeComponent();
    }

    #region Properties
    /// <summary>
    /// The default is SingleLine. Two-way mode sends changes made on this control back to a bound
    /// source.
    /// </summary>
    public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(CaptionTypes), typeof(CaptionTemplate), CaptionTypes.SingleLine, BindingMode.TwoWay);

    public CaptionTypes Type
    {
        get => (CaptionTypes)GetValue(TypeProperty);
        set
        {
            // This guard only runs when code sets the property directly. Bindings call SetValue
            // themselves and never reach this setter.
            if (Type == value)
                return;

            SetValue(TypeProperty, value);
            // With no argument, the caller's name is used, so this reports "Type".
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty ThemeProperty = BindableProperty.Create(nameof(Theme), typeof(ThemeMode), typeof(CaptionTemplate), ThemeMode.Light, BindingMode.TwoWay);

    public ThemeMode Theme
    {
        get => (ThemeMode)GetValue(ThemeProperty);
        set
        {
            if (Theme == value)
                return;

            SetValue(ThemeProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CaptionTemplate), null, BindingMode.TwoWay);

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set
        {
            // string.Equals counts two nulls as equal, so setting null when Text is already null
            // does nothing.
            if (string.Equals(Text, value))
                return;

            SetValue(TextProperty, value);
            OnPropertyChanged();
        }
    }
    public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(string), typeof(CaptionTemplate), null, BindingMode.TwoWay);
    public string Image 
    {
        get => (string)GetValue(ImageProperty);
        set
        {
            if(string.Equals(Image, value))
                return;

            SetValue(ImageProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty BackgroundCaptionColorProperty = BindableProperty.Create(nameof(BackgroundCaptionColor), typeof(Color), typeof(CaptionTemplate), Colors.Transparent, BindingMode.TwoWay);
    public Color BackgroundCaptionColor 
    {
        get => (Color)GetValue(BackgroundCaptionColorProperty);
        set
        {
            // Object.Equals handles a null on either side before it calls Color's own Equals.
            if (Object.Equals(BackgroundCaptionColor, value))
                return;

            SetValue(BackgroundCaptionColorProperty, value);
            OnPropertyChanged();
        }
    }
    #endregion
}
