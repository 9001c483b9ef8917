/*
 * Defines a MAUI templated view whose state is a set of bindable properties: title, description,
 * button text, image visibility, background color, spacing flag, a two-valued type and a command.
 * Each CLR property wraps its BindableProperty. Its getter reads the stored value. Its setter
 * returns early when the new value equals the current one; otherwise it stores the value and
 * raises a change notification by name. Dispose clears the command through the same setter path.
 */
using System.ComponentModel;
using System.Windows.Input;
using Microsoft.Maui.Controls.Xaml;

namespace velvivan.Views.Home.Templates;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DatingTemplate : TemplatedView, IDisposable
{
    public static readonly BindableProperty TitleProperty =
        BindableProperty.Create(nameof(Title), typeof(string), typeof(DatingTemplate));

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        // Only assignments made through this CLR property pass the equality guard; bindings and
        // styles call SetValue on the BindableProperty directly and skip it.
        set
        {
            // The comparison is ordinal, so "Title" and "title" count as different and the store
            // proceeds, while null compared with null returns early.
            if (string.Equals(Title, value, StringComparison.Ordinal))
            {
                return;
            }
            SetValue(TitleProperty, value);
            OnPropertyChanged(nameof(Title));
        }
    }


    public static readonly BindableProperty DescriptionProperty =
        BindableProperty.Create(nameof(Description), typeof(string), typeof(DatingTemplate));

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

    public static readonly BindableProperty ButtonTextProperty =
        BindableProperty.Create(nameof(ButtonText), typeof(string), typeof(DatingTemplate));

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

    /// <summary>
    /// The image defaults to visible (true) until a value is set.
    /// </summary>
    public static readonly BindableProperty IsImageVisibleProperty =
        BindableProperty.Create(nameof(IsImageVisible), typeof(bool), typeof(DatingTemplate), true);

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

    /// <summary>
    /// The default color is parsed from its hex string once, when the property is registered, and
    /// that instance is the default for every DatingTemplate.
    /// </summary>
    public static readonly BindableProperty BackgroundContentStaticColorProperty =
       BindableProperty.Create(nameof(BackgroundContentStaticColor), typeof(Color), typeof(DatingTemplate), Color.FromArgb("#F6F3F0"));

    public Color BackgroundContentStaticColor
    {
        get => (Color)GetValue(BackgroundContentStaticColorProperty);
        set
        {
            // Static object.Equals accepts a null current or new value without throwing.
            if (Equals(BackgroundContentStaticColor, value))
            {
                return;
            }
            SetValue(BackgroundContentStaticColorProperty, value);
            OnPropertyChanged(nameof(BackgroundContentStaticColor));
        }
    }

    public static readonly BindableProperty IsSpacingContentProperty =
      BindableProperty.Create(nameof(IsSpacingContent), typeof(bool), typeof(DatingTemplate), false);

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

    /// <summary>
    /// There are two values, and the Type property below defaults to PassStable.
    /// </summary>
    public enum TypeEnum
    {
        LinkCouple,
        PassStable
    }

    public static readonly BindableProperty TypeProperty =
        BindableProperty.Create(nameof(Type), typeof(TypeEnum), typeof(DatingTemplate), TypeEnum.PassStable);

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

    public static readonly BindableProperty StableCommandProperty =
        BindableProperty.Create(nameof(StableCommand), typeof(ICommand), typeof(DatingTemplate), default(ICommand));

    public ICommand StableCommand
    {
        get => (ICommand)GetValue(StableCommandProperty);
        set
        {
            // The null-safe Equals means assigning the same command instance again raises no
            // notification.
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
        // This loads the XAML compiled for this class; it must run before any template parts
        // exist.
        InitializeComponent();
    }

    public void Dispose()
    {
        // Nulling the command through the setter notifies listeners. A second Dispose call finds
        // null already stored and returns early from the setter.
        StableCommand = null;
    }
}
