using System.Windows.Input;
using FFImageLoading.Work;
using velvivan.Models.User;

namespace velvivan.Views.Templates.Buttons;

/// <summary>
/// Activity tile of a map: the topic icon, its title and who answered it. Type sets the state:
/// Block and BlockedTimer are grey with a lock (BlockedTimer also shows RemainingTime), Active is
/// filled with CategoryColor, Finished is dark, Skipped is grey with a muted title.
/// </summary>
public partial class ActivityCardTemplate : TemplatedView
{
    /// <summary>
    /// The XAML triggers match these members by name, so renaming one means updating every
    /// DataTrigger Value that refers to it.
    /// </summary>
    public enum ButtonType
    {
        Block,
        Active,
        BlockedTimer,
        Finished,
        Skipped
    }

    public static readonly BindableProperty TypeProperty =
        BindableProperty.Create(nameof(Type), typeof(ButtonType), typeof(ActivityCardTemplate), ButtonType.Block);

    public static readonly BindableProperty CategoryColorProperty =
        BindableProperty.Create(nameof(CategoryColor), typeof(string), typeof(ActivityCardTemplate));

    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ActivityCardTemplate));

    public static readonly BindableProperty CommandParameterProperty =
        BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ActivityCardTemplate));

    public static readonly BindableProperty DarkIconProperty =
        BindableProperty.Create(nameof(DarkIcon), typeof(string), typeof(ActivityCardTemplate));

    public static readonly BindableProperty LightIconProperty =
        BindableProperty.Create(nameof(LightIcon), typeof(string), typeof(ActivityCardTemplate));

    public static readonly BindableProperty IsAnsweredCoupleProperty =
        BindableProperty.Create(nameof(IsAnsweredCouple), typeof(bool), typeof(ActivityCardTemplate));

    public static readonly BindableProperty IsAnsweredUserProperty =
        BindableProperty.Create(nameof(IsAnsweredUser), typeof(bool), typeof(ActivityCardTemplate));

    public static readonly BindableProperty IsDisabledCoupleProperty =
        BindableProperty.Create(nameof(IsDisabledCouple), typeof(bool), typeof(ActivityCardTemplate));

    public static readonly BindableProperty IsDisabledUserProperty =
        BindableProperty.Create(nameof(IsDisabledUser), typeof(bool), typeof(ActivityCardTemplate));

    public static readonly BindableProperty IsInitialQuizProperty =
        BindableProperty.Create(nameof(IsInitialQuiz), typeof(bool), typeof(ActivityCardTemplate));

    public static readonly BindableProperty RemainingTimeProperty =
        BindableProperty.Create(nameof(RemainingTime), typeof(string), typeof(ActivityCardTemplate));

    public static readonly BindableProperty TitleTextProperty =
        BindableProperty.Create(nameof(TitleText), typeof(string), typeof(ActivityCardTemplate));

    public static readonly BindableProperty TransformationsProperty =
        BindableProperty.Create(nameof(Transformations), typeof(List<ITransformation>), typeof(ActivityCardTemplate));

    public static readonly BindableProperty UserProperty =
        BindableProperty.Create(nameof(User), typeof(UserModel), typeof(ActivityCardTemplate));

    public static readonly BindableProperty UserNameProperty =
        BindableProperty.Create(nameof(UserName), typeof(string), typeof(ActivityCardTemplate));

    public ButtonType Type
    {
        get => (ButtonType)GetValue(TypeProperty);
        set => SetValue(TypeProperty, value);
    }

    /// <summary>
    /// Category colour as a hex string (the page binds Category.PrimaryColor); the Active tile is filled with it.
    /// </summary>
    public string CategoryColor
    {
        get => (string)GetValue(CategoryColorProperty);
        set => SetValue(CategoryColorProperty, value);
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    /// <summary>
    /// Topic icon drawn on the light tiles.
    /// </summary>
    public string DarkIcon
    {
        get => (string)GetValue(DarkIconProperty);
        set => SetValue(DarkIconProperty, value);
    }

    /// <summary>
    /// Topic icon drawn on the dark Finished tile.
    /// </summary>
    public string LightIcon
    {
        get => (string)GetValue(LightIconProperty);
        set => SetValue(LightIconProperty, value);
    }

    public bool IsAnsweredCouple
    {
        get => (bool)GetValue(IsAnsweredCoupleProperty);
        set => SetValue(IsAnsweredCoupleProperty, value);
    }

    public bool IsAnsweredUser
    {
        get => (bool)GetValue(IsAnsweredUserProperty);
        set => SetValue(IsAnsweredUserProperty, value);
    }

    public bool IsDisabledCouple
    {
        get => (bool)GetValue(IsDisabledCoupleProperty);
        set => SetValue(IsDisabledCoupleProperty, value);
    }

    public bool IsDisabledUser
    {
        get => (bool)GetValue(IsDisabledUserProperty);
        set => SetValue(IsDisabledUserProperty, value);
    }

    /// <summary>
    /// The initial quiz entry of the map, titled in the condensed display style.
    /// </summary>
    public bool IsInitialQuiz
    {
        get => (bool)GetValue(IsInitialQuizProperty);
        set => SetValue(IsInitialQuizProperty, value);
    }

    /// <summary>
    /// Time left until the next activity unlocks, shown on BlockedTimer tiles.
    /// </summary>
    public string RemainingTime
    {
        get => (string)GetValue(RemainingTimeProperty);
        set => SetValue(RemainingTimeProperty, value);
    }

    public string TitleText
    {
        get => (string)GetValue(TitleTextProperty);
        set => SetValue(TitleTextProperty, value);
    }

    /// <summary>
    /// Applied to the topic icon (circle crop, grey while unavailable).
    /// </summary>
    public List<ITransformation> Transformations
    {
        get => (List<ITransformation>)GetValue(TransformationsProperty);
        set => SetValue(TransformationsProperty, value);
    }

    /// <summary>
    /// The signed-in user, whose and whose partner's avatars mark who answered.
    /// </summary>
    public UserModel User
    {
        get => (UserModel)GetValue(UserProperty);
        set => SetValue(UserProperty, value);
    }

    /// <summary>
    /// The partner's name, in the "has already answered" line.
    /// </summary>
    public string UserName
    {
        get => (string)GetValue(UserNameProperty);
        set => SetValue(UserNameProperty, value);
    }

    public ActivityCardTemplate()
    {
        InitializeComponent();
    }
}
