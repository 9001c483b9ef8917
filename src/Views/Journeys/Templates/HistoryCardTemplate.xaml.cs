/*
 * Backs a templated card view that shows one history entry. Bindable properties carry the avatar,
 * names, question, chosen option, answer, image, colour, size and layout type. Change callbacks on
 * the dare question, selected option and answer recompute IsPendingAnswer. The couple-name
 * callback builds PendingMessage from translated text. A dare question change also overwrites
 * Question, so whichever of the two is set last is what Question holds.
 */
using System.Resources;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;

namespace velvivan.Views.Journeys.Templates;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class HistoryCardTemplate : TemplatedView
{
    public static readonly BindableProperty AvatarProperty = BindableProperty.Create(nameof(Avatar), typeof(string),
        typeof(HistoryCardTemplate), null, BindingMode.OneWay);

    /// <summary>
    /// Bindings write through SetValue and bypass this setter, so it only runs when code assigns
    /// the property. Its ordinal check skips SetValue and the extra notification when the string is
    /// unchanged; every string and bool setter below follows the same pattern.
    /// </summary>
    public string Avatar
    {
        get => (string)GetValue(AvatarProperty);
        set
        {
            if (string.Equals(Avatar, value, StringComparison.Ordinal))
                return;
            SetValue(AvatarProperty, value);
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Changes, whether from a binding or the setter, run CoupleNamePropertyChanged, which rebuilds
    /// PendingMessage.
    /// </summary>
    public static readonly BindableProperty CoupleNameProperty = BindableProperty.Create(nameof(CoupleName), typeof(string),
        typeof(HistoryCardTemplate), null, BindingMode.OneWay, propertyChanged: CoupleNamePropertyChanged);

    public string CoupleName
    {
        get => (string)GetValue(CoupleNameProperty);
        set
        {
            if (string.Equals(CoupleName, value, StringComparison.Ordinal))
                return;
            SetValue(CoupleNameProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty QuestionProperty = BindableProperty.Create(nameof(Question), typeof(string),
        typeof(HistoryCardTemplate), null, BindingMode.OneWay);

    public string Question
    {
        get => (string)GetValue(QuestionProperty);
        set
        {
            if (string.Equals(Question, value, StringComparison.Ordinal))
                return;

            SetValue(QuestionProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Changes run DareQuestionPropertyChanged, which copies the text into Question and recomputes
    /// IsPendingAnswer.
    /// </summary>
    public static readonly BindableProperty DareQuestionProperty = BindableProperty.Create(nameof(DareQuestion), typeof(string),
        typeof(HistoryCardTemplate), null, BindingMode.OneWay, propertyChanged: DareQuestionPropertyChanged);

    public string DareQuestion
    {
        get => (string)GetValue(DareQuestionProperty);
        set
        {
            if (string.Equals(DareQuestion, value, StringComparison.Ordinal))
                return;

            SetValue(DareQuestionProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// OnOptionSelectedChanged combines this with the current Answer to recompute IsPendingAnswer.
    /// </summary>
    public static readonly BindableProperty OptionSelectedProperty =
        BindableProperty.Create(nameof(OptionSelected), typeof(string), typeof(HistoryCardTemplate), null,
            BindingMode.OneWay, propertyChanged: OnOptionSelectedChanged);

    public string OptionSelected
    {
        get => (string)GetValue(OptionSelectedProperty);
        set
        {
            if (string.Equals(OptionSelected, value, StringComparison.Ordinal))
                return;
            SetValue(OptionSelectedProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// OnAnswerChanged combines this with the current OptionSelected, mirroring the option
    /// callback.
    /// </summary>
    public static readonly BindableProperty AnswerProperty =
        BindableProperty.Create(nameof(Answer), typeof(string), typeof(HistoryCardTemplate), null,
            BindingMode.OneWay, propertyChanged: OnAnswerChanged);

    public string Answer
    {
        get => (string)GetValue(AnswerProperty);
        set
        {
            if (string.Equals(Answer, value, StringComparison.Ordinal))
                return;
            SetValue(AnswerProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty OptionImageProperty = BindableProperty.Create(nameof(OptionImage),
        typeof(string), typeof(HistoryCardTemplate), null, BindingMode.OneWay);

    public string OptionImage
    {
        get => (string)GetValue(OptionImageProperty);
        set
        {
            if (string.Equals(OptionImage, value, StringComparison.Ordinal))
                return;

            SetValue(OptionImageProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Defaults to the string "#FFFFFF"; the colour is held as text, not as a Color value.
    /// </summary>
    public static readonly BindableProperty PrimaryColorProperty = BindableProperty.Create(nameof(PrimaryColor), typeof(string),
        typeof(HistoryCardTemplate), "#FFFFFF", BindingMode.OneWay);

    public string PrimaryColor
    {
        get => (string)GetValue(PrimaryColorProperty);
        set
        {
            if (string.Equals(PrimaryColor, value, StringComparison.Ordinal))
                return;
            SetValue(PrimaryColorProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Defaults to SizeEnum.Small until something assigns Big.
    /// </summary>
    public static readonly BindableProperty SizeProperty = BindableProperty.Create(nameof(Size),
        typeof(SizeEnum), typeof(HistoryCardTemplate), SizeEnum.Small, BindingMode.OneWay);

    public SizeEnum Size
    {
        get => (SizeEnum)GetValue(SizeProperty);
        set
        {
            if (Size == value)
                return;
            SetValue(SizeProperty, value);
            OnPropertyChanged();
        }
    }

    public enum SizeEnum
    {
        Small,
        Big
    }

    /// <summary>
    /// The field is private and its value is derived by the option, answer and dare-question
    /// callbacks rather than bound from outside.
    /// </summary>
    private static readonly BindableProperty IsPendingAnswerProperty = BindableProperty.Create(
        nameof(IsPendingAnswer), typeof(bool), typeof(HistoryCardTemplate), false, BindingMode.OneWay);

    public bool IsPendingAnswer
    {
        get => (bool)GetValue(IsPendingAnswerProperty);
        set
        {
            if (IsPendingAnswer == value)
                return;
            SetValue(IsPendingAnswerProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Filled by CoupleNamePropertyChanged; stays null until a non-empty couple name arrives.
    /// </summary>
    private static readonly BindableProperty PendingMessageProperty = BindableProperty.Create(
        nameof(PendingMessage), typeof(string), typeof(HistoryCardTemplate), null, BindingMode.OneWay);

    public string PendingMessage
    {
        get => (string)GetValue(PendingMessageProperty);
        set
        {
            if (string.Equals(PendingMessage, value, StringComparison.Ordinal))
                return;
            SetValue(PendingMessageProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Nullable enum that defaults to Text. The setter compares with object.Equals so boxed
    /// nullable values compare by value, including null.
    /// </summary>
    public static readonly BindableProperty LayoutOptionTypeProperty = BindableProperty.Create(
        nameof(LayoutOptionType), typeof(LayoutOptionTypeEnum?), typeof(HistoryCardTemplate),
        LayoutOptionTypeEnum.Text, BindingMode.OneWay);

    public LayoutOptionTypeEnum? LayoutOptionType
    {
        get => (LayoutOptionTypeEnum?)GetValue(LayoutOptionTypeProperty);
        set
        {
            if (Equals(LayoutOptionType, value))
                return;
            SetValue(LayoutOptionTypeProperty, value);
            OnPropertyChanged();
        }
    }
    
    public static readonly BindableProperty DatingCardAnswerProperty = BindableProperty.Create(nameof(DatingCardAnswer),
        typeof(bool), typeof(HistoryCardTemplate), false,
        BindingMode.OneWay);

    public bool DatingCardAnswer
    {
        get => (bool)GetValue(DatingCardAnswerProperty);
        set
        {
            if (DatingCardAnswer == value)
                return;

            SetValue(DatingCardAnswerProperty, value);
            OnPropertyChanged();
        }
    }
    public static readonly BindableProperty UserNameProperty = BindableProperty.Create(nameof(UserName), typeof(string),
        typeof(HistoryCardTemplate), null, BindingMode.OneWay);

    public string UserName
    {
        get => (string)GetValue(UserNameProperty);
        set
        {
            if (string.Equals(UserName, value, StringComparison.Ordinal))
                return;

            SetValue(UserNameProperty, value);
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Declared as bool although the CLR property is bool?, so the stored value is never null.
    /// </summary>
    public static readonly BindableProperty IsOwnAnswerProperty = BindableProperty.Create(nameof(IsOwnAnswer),
        typeof(bool), typeof(HistoryCardTemplate), false,
        BindingMode.OneWay);

    /// <summary>
    /// The getter casts to bool, so it never returns null. Assigning null stores false; if the
    /// current value is already false, false == null is not equal, so SetValue runs with no real
    /// change and a notification is still raised.
    /// </summary>
    public bool? IsOwnAnswer
    {
        get => (bool)GetValue(IsOwnAnswerProperty);
        set
        {
            if (IsOwnAnswer == value)
                return;

            SetValue(IsOwnAnswerProperty, value ?? false);
            OnPropertyChanged();
        }
    }
    public HistoryCardTemplate()
    {
        // Loads the XAML-compiled visual template for this control.
        InitializeComponent();
    }

    /// <summary>
    /// A non-string new value, such as null, returns early, so clearing DareQuestion leaves
    /// IsPendingAnswer and Question as they were. Whitespace counts as empty here: "  " sets
    /// IsPendingAnswer false but is still copied into Question.
    /// </summary>
    private static void DareQuestionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not HistoryCardTemplate control ||
            newValue is not string text) return;
        control.IsPendingAnswer = !string.IsNullOrWhiteSpace(text);
        control.Question = text;
    }

    /// <summary>
    /// Uses IsNullOrEmpty, unlike the dare callback, so whitespace counts as present. For example,
    /// OptionSelected "A" with a null Answer gives true, and "" with Answer "" gives false. Setting
    /// null returns early and keeps the previous flag.
    /// </summary>
    private static void OnOptionSelectedChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not HistoryCardTemplate control ||
            newValue is not string text) return;
        control.IsPendingAnswer = !string.IsNullOrEmpty(text) || !string.IsNullOrEmpty(control.Answer);
    }

    /// <summary>
    /// Reads the current OptionSelected, so the result does not depend on the order in which option
    /// and answer arrive. Answer "yes" alone gives true.
    /// </summary>
    private static void OnAnswerChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not HistoryCardTemplate control ||
            newValue is not string text) return;
        control.IsPendingAnswer = !string.IsNullOrEmpty(control.OptionSelected) || !string.IsNullOrEmpty(text);
    }

    private static void CoupleNamePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not HistoryCardTemplate control ||
            newValue is not string text) return;

        // An empty name leaves any earlier PendingMessage in place instead of clearing it.
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        // The translated "WaitingForResponseFrom" text is used as a format string with the couple
        // name as its only argument.
        control.PendingMessage = string.Format(Translate.Text("WaitingForResponseFrom"), text);
    }
}
