/*
 * Code-behind for a reusable .NET MAUI top navigation bar; its layout comes from XAML that the
 * constructor builds through InitializeComponent. Each visual option (theme, title, buttons,
 * actions, step counter, progress bar, text links, premium button) is a static BindableProperty
 * registered with a default value and paired with a CLR property that reads through GetValue and
 * writes through SetValue. Every setter returns early when the new value equals the current one;
 * otherwise it stores the value and raises OnPropertyChanged. Dispose clears all six ICommand
 * properties so the bar stops referencing the commands it was handed.
 */
using System.Windows.Input;

namespace velvivan.Views.Templates.Navigation;

public partial class TopBarTemplate : IDisposable
{
    /// <summary>
    /// Light has underlying value 0 and Dark has 1; Light is also the registered default for
    /// ThemeProperty.
    /// </summary>
    public enum ThemeMode
    {
        Light,
        Dark
    }
    
    /// <summary>
    /// Registered defaults apply to every instance until a value is set, so a bar that never sets
    /// Theme renders as Light.
    /// </summary>
    public static readonly BindableProperty ThemeProperty = 
        BindableProperty.Create(nameof(Theme), typeof(ThemeMode), typeof(TopBarTemplate), ThemeMode.Light);
    
    /// <summary>
    /// Default is null, not an empty string, so XAML bound to Title must tolerate null.
    /// </summary>
    public static readonly BindableProperty TitleProperty = 
        BindableProperty.Create(nameof(Title), typeof(string), typeof(TopBarTemplate), default(string));
    
    public static readonly BindableProperty IsTitleLeftProperty = 
        BindableProperty.Create(nameof(IsTitleLeft), typeof(bool), typeof(TopBarTemplate), false);
    
    public static readonly BindableProperty ImageProperty = 
        BindableProperty.Create(nameof(Image), typeof(string), typeof(TopBarTemplate), default(string));
    
    public static readonly BindableProperty IsSeparatorLineProperty = 
        BindableProperty.Create(nameof(IsSeparatorLine), typeof(bool), typeof(TopBarTemplate), false);
    
    public static readonly BindableProperty ShowGoBackProperty = 
        BindableProperty.Create(nameof(ShowGoBack), typeof(bool), typeof(TopBarTemplate), false);
    
    public static readonly BindableProperty ShowCloseProperty = 
        BindableProperty.Create(nameof(ShowClose), typeof(bool), typeof(TopBarTemplate), false);
    
    /// <summary>
    /// A single command serves this slot; the class holds no separate command for ShowGoBack versus
    /// ShowClose, so whichever button the XAML shows invokes this one.
    /// </summary>
    public static readonly BindableProperty CloseBackCommandProperty = 
        BindableProperty.Create(nameof(CloseBackCommand), typeof(ICommand), typeof(TopBarTemplate), default(ICommand));
    
    public static readonly BindableProperty GrayButtonBackgroundProperty = 
        BindableProperty.Create(nameof(GrayButtonBackground), typeof(bool), typeof(TopBarTemplate), false);
    
    /// <summary>
    /// The field is named ButtonSizeProperty but registers under the name SmallButton, so C# code
    /// must use ButtonSizeProperty while bindings and property-change notifications use
    /// "SmallButton".
    /// </summary>
    public static readonly BindableProperty ButtonSizeProperty = 
        BindableProperty.Create(nameof(SmallButton), typeof(bool), typeof(TopBarTemplate), false);
    
    
    public static readonly BindableProperty ShowSaveActionProperty = 
        BindableProperty.Create(nameof(ShowSaveAction), typeof(bool), typeof(TopBarTemplate), false);
    
    public static readonly BindableProperty SaveActionCommandProperty = 
        BindableProperty.Create(nameof(SaveActionCommand), typeof(ICommand), typeof(TopBarTemplate), default(ICommand));
    
    
    public static readonly BindableProperty ShowShareActionProperty = 
        BindableProperty.Create(nameof(ShowShareAction), typeof(bool), typeof(TopBarTemplate), false);
    
    public static readonly BindableProperty ShareActionCommandProperty = 
        BindableProperty.Create(nameof(ShareActionCommand), typeof(ICommand), typeof(TopBarTemplate), default(ICommand));
    
    
    public static readonly BindableProperty ShowStepsProperty = 
        BindableProperty.Create(nameof(ShowSteps), typeof(bool), typeof(TopBarTemplate), false);
    
    /// <summary>
    /// Defaults to 0 and is registered with no validation or coercion callback, so any int,
    /// including negatives, is accepted.
    /// </summary>
    public static readonly BindableProperty TotalStepsProperty = 
        BindableProperty.Create(nameof(TotalSteps), typeof(int), typeof(TopBarTemplate), default);
    
    /// <summary>
    /// No rule ties this to TotalSteps; for example ActualSteps = 5 with TotalSteps = 3 is stored
    /// as is.
    /// </summary>
    public static readonly BindableProperty ActualStepsProperty = 
        BindableProperty.Create(nameof(ActualSteps), typeof(int), typeof(TopBarTemplate), default);
    
    
    public static readonly BindableProperty ShowProgressBarProperty = 
        BindableProperty.Create(nameof(ShowProgressBar), typeof(bool), typeof(TopBarTemplate), default(bool));
    
    /// <summary>
    /// The hex string is parsed once during static initialization, and that single Color instance
    /// is the default for every bar.
    /// </summary>
    public static readonly BindableProperty ProgressBarColorProperty = 
        BindableProperty.Create(nameof(ProgressBarColor), typeof(Color), typeof(TopBarTemplate), Color.FromArgb("#151515"));
    
    /// <summary>
    /// Defaults to 0f and is never clamped, so values outside any expected range pass straight
    /// through to the XAML.
    /// </summary>
    public static readonly BindableProperty ProgressProperty = 
        BindableProperty.Create(nameof(Progress), typeof(float), typeof(TopBarTemplate), default);

    
    
    
    public static readonly BindableProperty ShowRightLinkProperty = 
        BindableProperty.Create(nameof(ShowRightLink), typeof(bool), typeof(TopBarTemplate), false);
    
    public static readonly BindableProperty RightLinkTextProperty = 
        BindableProperty.Create(nameof(RightLinkText), typeof(string), typeof(TopBarTemplate), default(string));
    
    public static readonly BindableProperty RightLinkCommandProperty = 
        BindableProperty.Create(nameof(RightLinkCommand), typeof(ICommand), typeof(TopBarTemplate), default(ICommand));
    
    
    public static readonly BindableProperty ShowLeftLinkProperty = 
        BindableProperty.Create(nameof(ShowLeftLink), typeof(bool), typeof(TopBarTemplate), false);
    
    public static readonly BindableProperty LeftLinkTextProperty = 
        BindableProperty.Create(nameof(LeftLinkText), typeof(string), typeof(TopBarTemplate), default(string));
    
    public static readonly BindableProperty LeftLinkCommandProperty = 
        BindableProperty.Create(nameof(LeftLinkCommand), typeof(ICommand), typeof(TopBarTemplate), default(ICommand));
    
    
    public static readonly BindableProperty IsShowPremiumButtonProperty = 
        BindableProperty.Create(nameof(IsShowPremiumButton), typeof(bool), typeof(TopBarTemplate), false);
    
    public static readonly BindableProperty PremiumButtonCommandProperty = 
        BindableProperty.Create(nameof(PremiumButtonCommand), typeof(ICommand), typeof(TopBarTemplate), default(ICommand));


    /// <summary>
    /// All CLR wrappers below follow this pattern. Values applied by XAML bindings or styles go
    /// straight to SetValue on the BindableProperty and skip this setter, so extra logic added here
    /// would not run for bound values.
    /// </summary>
    public ThemeMode Theme
    {
        get => (ThemeMode)GetValue(ThemeProperty);
        set
        {
            // The early return means setting the current value calls neither SetValue nor
            // OnPropertyChanged, so repeated assignments cause no extra notifications.
            if (Theme == value)
                return;

            SetValue(ThemeProperty, value);
            OnPropertyChanged(nameof(Theme));
        }
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set
        {
            // String == compares contents and is null-safe, so assigning null when Title is
            // already null, or an equal string, returns early.
            if (Title == value)
                return;

            SetValue(TitleProperty, value);
            OnPropertyChanged(nameof(Title));
        }
    }

    public bool IsTitleLeft
    {
        get => (bool)GetValue(IsTitleLeftProperty);
        set
        {
            if (IsTitleLeft == value)
                return;

            SetValue(IsTitleLeftProperty, value);
            OnPropertyChanged(nameof(IsTitleLeft));
        }
    }

    public string Image
    {
        get => (string)GetValue(ImageProperty);
        set
        {
            if (Image == value)
                return;

            SetValue(ImageProperty, value);
            OnPropertyChanged(nameof(Image));
        }
    }

    public bool IsSeparatorLine
    {
        get => (bool)GetValue(IsSeparatorLineProperty);
        set
        {
            if (IsSeparatorLine == value)
                return;

            SetValue(IsSeparatorLineProperty, value);
            OnPropertyChanged(nameof(IsSeparatorLine));
        }
    }

    public bool ShowGoBack
    {
        get => (bool)GetValue(ShowGoBackProperty);
        set
        {
            if (ShowGoBack == value)
                return;

            SetValue(ShowGoBackProperty, value);
            OnPropertyChanged(nameof(ShowGoBack));
        }
    }

    public bool ShowClose
    {
        get => (bool)GetValue(ShowCloseProperty);
        set
        {
            if (ShowClose == value)
                return;

            SetValue(ShowCloseProperty, value);
            OnPropertyChanged(nameof(ShowClose));
        }
    }

    public ICommand CloseBackCommand
    {
        get => (ICommand)GetValue(CloseBackCommandProperty);
        set
        {
            // The static object.Equals handles null on either side, so clearing an already-null
            // command, as Dispose does, returns early instead of throwing.
            if (Equals(CloseBackCommand, value))
                return;

            SetValue(CloseBackCommandProperty, value);
            OnPropertyChanged(nameof(CloseBackCommand));
        }
    }

    public bool GrayButtonBackground
    {
        get => (bool)GetValue(GrayButtonBackgroundProperty);
        set
        {
            if (GrayButtonBackground == value)
                return;

            SetValue(GrayButtonBackgroundProperty, value);
            OnPropertyChanged(nameof(GrayButtonBackground));
        }
    }

    public bool SmallButton
    {
        // Reads and writes go through ButtonSizeProperty even though the property and its
        // notification are named SmallButton.
        get => (bool)GetValue(ButtonSizeProperty);
        set
        {
            if (SmallButton == value)
                return;

            SetValue(ButtonSizeProperty, value);
            OnPropertyChanged(nameof(SmallButton));
        }
    }
    
    
    /// <summary>
    /// A visibility flag; the matching command is a separate property, so showing the action with
    /// no command set leaves it with nothing to run.
    /// </summary>
    public bool ShowSaveAction
    {
        get => (bool)GetValue(ShowSaveActionProperty);
        set
        {
            if (ShowSaveAction == value)
                return;

            SetValue(ShowSaveActionProperty, value);
            OnPropertyChanged(nameof(ShowSaveAction));
        }
    }

    public ICommand SaveActionCommand
    {
        get => (ICommand)GetValue(SaveActionCommandProperty);
        set
        {
            if (Equals(SaveActionCommand, value))
                return;

            SetValue(SaveActionCommandProperty, value);
            OnPropertyChanged(nameof(SaveActionCommand));
        }
    }
    
    
    public bool ShowShareAction
    {
        get => (bool)GetValue(ShowShareActionProperty);
        set
        {
            if (ShowShareAction == value)
                return;

            SetValue(ShowShareActionProperty, value);
            OnPropertyChanged(nameof(ShowShareAction));
        }
    }

    public ICommand ShareActionCommand
    {
        get => (ICommand)GetValue(ShareActionCommandProperty);
        set
        {
            if (Equals(ShareActionCommand, value))
                return;

            SetValue(ShareActionCommandProperty, value);
            OnPropertyChanged(nameof(ShareActionCommand));
        }
    }
    
    public bool ShowSteps
    {
        get => (bool)GetValue(ShowStepsProperty);
        set
        {
            if (ShowSteps == value)
                return;

            SetValue(ShowStepsProperty, value);
            OnPropertyChanged(nameof(ShowSteps));
        }
    }

    public int TotalSteps
    {
        get => (int)GetValue(TotalStepsProperty);
        set
        {
            // Equal ints return early; different values are stored without any comparison against
            // ActualSteps.
            if (TotalSteps == value)
                return;

            SetValue(TotalStepsProperty, value);
            OnPropertyChanged(nameof(TotalSteps));
        }
    }

    public int ActualSteps
    {
        get => (int)GetValue(ActualStepsProperty);
        set
        {
            if (ActualSteps == value)
                return;

            SetValue(ActualStepsProperty, value);
            OnPropertyChanged(nameof(ActualSteps));
        }
    }
    
    
    public bool ShowProgressBar
    {
        get => (bool)GetValue(ShowProgressBarProperty);
        set
        {
            if (ShowProgressBar == value)
                return;

            SetValue(ShowProgressBarProperty, value);
            OnPropertyChanged(nameof(ShowProgressBar));
        }
    }

    public Color ProgressBarColor
    {
        get => (Color)GetValue(ProgressBarColorProperty);
        set
        {
            // Color is a reference type, so comparison uses object.Equals rather than ==, which
            // also avoids a null dereference when either side is null.
            if (Equals(ProgressBarColor, value))
                return;

            SetValue(ProgressBarColorProperty, value);
            OnPropertyChanged(nameof(ProgressBarColor));
        }
    }

    public float Progress
    {
        get => (float)GetValue(ProgressProperty);
        set
        {
            // Exact float equality: setting 0.5f twice skips the second write, but NaN never
            // equals itself, so assigning NaN always stores and notifies again.
            if (Progress == value)
                return;

            SetValue(ProgressProperty, value);
            OnPropertyChanged(nameof(Progress));
        }
    }
    
    /// <summary>
    /// Like the left link, this uses three separate properties (visibility, text, command) that are
    /// set independently; nothing here keeps them consistent.
    /// </summary>
    public bool ShowRightLink
    {
        get => (bool)GetValue(ShowRightLinkProperty);
        set
        {
            if (ShowRightLink == value)
                return;

            SetValue(ShowRightLinkProperty, value);
            OnPropertyChanged(nameof(ShowRightLink));
        }
    }

    public string RightLinkText
    {
        get => (string)GetValue(RightLinkTextProperty);
        set
        {
            if (RightLinkText == value)
                return;

            SetValue(RightLinkTextProperty, value);
            OnPropertyChanged(nameof(RightLinkText));
        }
    }

    public ICommand RightLinkCommand
    {
        get => (ICommand)GetValue(RightLinkCommandProperty);
        set
        {
            if (Equals(RightLinkCommand, value))
                return;

            SetValue(RightLinkCommandProperty, value);
            OnPropertyChanged(nameof(RightLinkCommand));
        }
    }
    
    public bool ShowLeftLink
    {
        get => (bool)GetValue(ShowLeftLinkProperty);
        set
        {
            if (ShowLeftLink == value)
                return;

            SetValue(ShowLeftLinkProperty, value);
            OnPropertyChanged(nameof(ShowLeftLink));
        }
    }

    public string LeftLinkText
    {
        get => (string)GetValue(LeftLinkTextProperty);
        set
        {
            if (LeftLinkText == value)
                return;

            SetValue(LeftLinkTextProperty, value);
            OnPropertyChanged(nameof(LeftLinkText));
        }
    }

    public ICommand LeftLinkCommand
    {
        get => (ICommand)GetValue(LeftLinkCommandProperty);
        set
        {
            if (Equals(LeftLinkCommand, value))
                return;

            SetValue(LeftLinkCommandProperty, value);
            OnPropertyChanged(nameof(LeftLinkCommand));
        }
    }

    
    
    /// <summary>
    /// Visibility and command for the premium button are independent, matching the other show-flag
    /// and command pairs.
    /// </summary>
    public bool IsShowPremiumButton
    {
        get => (bool)GetValue(IsShowPremiumButtonProperty);
        set
        {
            if (IsShowPremiumButton == value)
                return;

            SetValue(IsShowPremiumButtonProperty, value);
            OnPropertyChanged(nameof(IsShowPremiumButton));
        }
    }
    
    public ICommand PremiumButtonCommand
    {
        get => (ICommand)GetValue(PremiumButtonCommandProperty);
        set
        {
            if (Equals(PremiumButtonCommand, value))
                return;

            SetValue(PremiumButtonCommandProperty, value);
            OnPropertyChanged(nameof(PremiumButtonCommand));
        }
    }


    /// <summary>
    /// InitializeComponent must run first so the XAML-defined child elements exist before any
    /// bindings or property changes reach them.
    /// </summary>
    public TopBarTemplate()
    {
        InitializeComponent();
    }
    
    /// <summary>
    /// Only the command properties are cleared; text, flags, theme and progress keep their values,
    /// so the instance can still be displayed after Dispose.
    /// </summary>
    public void Dispose()
    {
        // Clearing goes through the public setters, so each command that is already null returns
        // early; a second Dispose call therefore changes nothing and raises no notifications.
        CloseBackCommand = null;
        SaveActionCommand = null;
        ShareActionCommand = null;
        RightLinkCommand = null;
        LeftLinkCommand = null;
        // After this line no ICommand is referenced by the bar, though any binding that later sets
        // one of these properties will attach a command again.
        PremiumButtonCommand = null;
    }
}
