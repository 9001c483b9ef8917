/*
 * Declares a compiled-XAML templated view whose content is configured through eight two-way
 * bindable properties: title, description and button text, a background color, spacing and
 * image-visibility flags, a two-value type choice, and a command. Each CLR wrapper reads its value
 * with GetValue and, in its setter, returns early when the new value equals the current one before
 * calling SetValue and OnPropertyChanged. Bindings and XAML setters call SetValue directly, so
 * they skip these wrapper checks.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Microsoft.Maui.Controls.Internals;


namespace velvivan.Views.Templates.Stable;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DatingTemplate : TemplatedView
{
    /// <summary>
    /// Two modes; the Type property defaults to PassStable, not to LinkCouple, the enum's zero
    /// value.
    /// </summary>
    public enum TypeEnum
    {
        LinkCouple,
        PassStable,
    }

    /// <summary>
    /// The three text properties pass no default, so they start as null until set.
    /// </summary>
    public static readonly BindableProperty TitleTextProperty = BindableProperty.Create(
        nameof(TitleText),
        typeof(string),
        typeof(DatingTemplate),
        defaultBindingMode: BindingMode.TwoWay
    );

    public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(
        nameof(Description),
        typeof(string),
        typeof(DatingTemplate),
        defaultBindingMode: BindingMode.TwoWay
    );

    public static readonly BindableProperty ButtonTextProperty = BindableProperty.Create(
        nameof(ButtonText),
        typeof(string),
        typeof(DatingTemplate),
        defaultBindingMode: BindingMode.TwoWay
    );

    /// <summary>
    /// Any content color not explicitly set takes this fixed ARGB hex default.
    /// </summary>
    public static readonly BindableProperty BackgroundContentColorProperty = BindableProperty.Create(
        nameof(BackgroundContentColor),
        typeof(Color),
        typeof(DatingTemplate),
        Color.FromArgb("#F6F3F0"),
        defaultBindingMode: BindingMode.TwoWay
    );

    public static readonly BindableProperty IsSpacingContentProperty = BindableProperty.Create(
        nameof(IsSpacingContent),
        typeof(bool),
        typeof(DatingTemplate),
        false,
        defaultBindingMode: BindingMode.TwoWay
    );

    /// <summary>
    /// Image visibility defaults to true, while IsSpacingContent above defaults to false.
    /// </summary>
    public static readonly BindableProperty IsImageVisibleProperty = BindableProperty.Create(
        nameof(IsImageVisible),
        typeof(bool),
        typeof(DatingTemplate),
        true,
        defaultBindingMode: BindingMode.TwoWay
    );

    /// <summary>
    /// Every registration uses TwoWay as its default binding mode, so a plain binding on any of
    /// these properties also writes changes back to its source.
    /// </summary>
    public static readonly BindableProperty TypeProperty = BindableProperty.Create(
        nameof(Type),
        typeof(TypeEnum),
        typeof(DatingTemplate),
        TypeEnum.PassStable,
        defaultBindingMode: BindingMode.TwoWay
    );

    /// <summary>
    /// No default is given, so the command is null until bound.
    /// </summary>
    public static readonly BindableProperty StableCommandProperty = BindableProperty.Create(
        nameof(StableCommand),
        typeof(ICommand),
        typeof(DatingTemplate),
        defaultBindingMode: BindingMode.TwoWay
    );

    public string TitleText
    {
        get => (string)GetValue(TitleTextProperty);
        set
        {
            // The comparison is ordinal and case-sensitive, so "Title" to "title" counts as a
            // change, while null to null returns without notifying.
            if (string.Equals(TitleText, value, StringComparison.Ordinal))
            {
                return;
            }

            SetValue(TitleTextProperty, value);
            OnPropertyChanged(nameof(TitleText));
        }
    }

    public string Description
    {
        get => (string)GetValue(DescriptionProperty);
        set
        {
            if (string.Equals(Description, value, StringComparison.Ordinal))
            {
                return;
            }

            SetValue(DescriptionProperty, value);
            OnPropertyChanged(nameof(Description));
        }
    }

    public string ButtonText
    {
        get => (string)GetValue(ButtonTextProperty);
        set
        {
            if (string.Equals(ButtonText, value, StringComparison.Ordinal))
            {
                return;
            }

            SetValue(ButtonTextProperty, value);
            OnPropertyChanged(nameof(ButtonText));
        }
    }

    public bool IsImageVisible
    {
        get => (bool)GetValue(IsImageVisibleProperty);
        set
        {
            if (IsImageVisible == value)
            {
                return;
            }

            SetValue(IsImageVisibleProperty, value);
            OnPropertyChanged(nameof(IsImageVisible));
        }
    }

    public Color BackgroundContentColor
    {
        get => (Color)GetValue(BackgroundContentColorProperty);
        set
        {
            // The static object.Equals accepts null on either side, so clearing an unset color
            // returns early.
            if (Equals(BackgroundContentColor, value))
            {
                return;
            }

            SetValue(BackgroundContentColorProperty, value);
            OnPropertyChanged(nameof(BackgroundContentColor));
        }
    }

    public bool IsSpacingContent
    {
        get => (bool)GetValue(IsSpacingContentProperty);
        set
        {
            if (IsSpacingContent == value)
            {
                return;
            }

            SetValue(IsSpacingContentProperty, value);
            OnPropertyChanged(nameof(IsSpacingContent));
        }
    }

    public TypeEnum Type
    {
        get => (TypeEnum)GetValue(TypeProperty);
        set
        {
            if (Type == value)
            {
                return;
            }

            SetValue(TypeProperty, value);
            OnPropertyChanged(nameof(Type));
        }
    }

    public ICommand StableCommand
    {
        get => (ICommand)GetValue(StableCommandProperty);
        set
        {
            // For commands this is reference equality unless the command type overrides Equals, so
            // a new instance of the same command still counts as a change.
            if (Equals(StableCommand, value))
            {
                return;
            }

            SetValue(StableCommandProperty, value);
            OnPropertyChanged(nameof(StableCommand));
        }
    }

    public DatingTemplate()
    {
        // Loads the compiled XAML for this view.
        InitializeComponent();
    }
}
