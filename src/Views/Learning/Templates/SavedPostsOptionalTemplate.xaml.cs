/*
 * Defines a templated view whose variant, title, subtitle, free-trial flag and command are
 * bindable properties that markup and bindings can set. Each property setter reads the current
 * value, returns early when the new value is equal, and otherwise stores it with SetValue and
 * raises a property-changed notification. Bindings that write a bindable property call SetValue
 * directly and do not run these setters.
 */
using System.Windows.Input;

namespace velvivan.Views.Learning.Templates;

public partial class SavedPostsOptionalTemplate : TemplatedView
{
    /// <summary>
    /// Selects which variant the view shows; NoPremium is the default value given to TypeProperty.
    /// </summary>
    public enum TemplateType
    {
        NoPremium,
        NoSavedPosts
    }

    public SavedPostsOptionalTemplate()
    {
        // Loads the XAML half of this partial class, so named elements exist only after this call.
        InitializeComponent();
    }

    #region TemplateType
    public static readonly BindableProperty TypeProperty = BindableProperty.Create("Type",
        typeof(TemplateType), typeof(SavedPostsOptionalTemplate), TemplateType.NoPremium);

    public TemplateType Type
    {
        get => (TemplateType)GetValue(TypeProperty);
        set
        {
            // An equal value returns early, so repeating an assignment raises no notification.
            if (Type == value)
            {
                return;
            }

            SetValue(TypeProperty, value);
            OnPropertyChanged();
        }
    }
    #endregion

    #region TitleText

    public static readonly BindableProperty TitleTextProperty = BindableProperty.Create("TitleText",
        typeof(string), typeof(SavedPostsOptionalTemplate));

    public string TitleText
    {
        get => (string)GetValue(TitleTextProperty);
        set
        {
            // string.Equals is ordinal and treats two nulls as equal, so assigning null to an
            // unset title does nothing.
            if (string.Equals(TitleText, value))
            {
                return;
            }

            SetValue(TitleTextProperty, value);
            OnPropertyChanged();
        }
    }
    #endregion

    #region Subtitle

    public static readonly BindableProperty SubtitleProperty = BindableProperty.Create("Subtitle",
        typeof(string), typeof(SavedPostsOptionalTemplate));

    public string Subtitle
    {
        get => (string)GetValue(SubtitleProperty);
        set
        {
            if (string.Equals(Subtitle, value))
            {
                return;
            }

            SetValue(SubtitleProperty, value);
            OnPropertyChanged();
        }
    }
    #endregion

    #region FreeTrialAvailable

    /// <summary>
    /// No default is passed, so the flag starts as false.
    /// </summary>
    public static readonly BindableProperty FreeTrialAvailableProperty = BindableProperty.Create(
        "FreeTrialAvailable", typeof(bool), typeof(SavedPostsOptionalTemplate));

    public bool FreeTrialAvailable
    {
        get => (bool)GetValue(FreeTrialAvailableProperty);
        set
        {
            if (FreeTrialAvailable == value)
            {
                return;
            }

            SetValue(FreeTrialAvailableProperty, value);
            OnPropertyChanged();
        }
    }
    #endregion

    #region Command

    public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command",
        typeof(ICommand), typeof(SavedPostsOptionalTemplate), null);

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set
        {
            // The static object.Equals accepts null on either side, so clearing a command that is
            // already null does nothing.
            if (Equals(Command, value))
            {
                return;
            }

            SetValue(CommandProperty, value);
            OnPropertyChanged();
        }
    }
    #endregion
}
