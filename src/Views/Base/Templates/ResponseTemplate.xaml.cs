/*
 * A MAUI templated control that shows a question-and-answer card. It takes avatars, names,
 * question and answer text, category details, colours, flags and three Prism commands as bindable
 * properties, and its XAML markup binds to them. Most properties only store what they are given.
 * OptionSelected, Answer and CoupleName have change callbacks that compute two values:
 * IsPendingAnswer and PendingMessage. Dispose clears the three command properties.
 */
using Microsoft.Maui.Controls;
using Prism.Commands;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;

namespace velvivan.Views.Base.Templates;

public partial class ResponseTemplate : TemplatedView,IDisposable
{
    /// <summary>
    /// InitializeComponent loads the XAML markup paired with this partial class. Named elements
    /// declared there can only be used after this call.
    /// </summary>
    public ResponseTemplate()
    {
        InitializeComponent();
    }


    /// <summary>
    /// MAUI calls this after the stored value of OptionSelected changes, whether the change comes
    /// from the wrapper setter or from a binding. It sets IsPendingAnswer to true when either
    /// OptionSelected or Answer is non-empty. For example, OptionSelected "A" with a null Answer
    /// gives true, and OptionSelected "" with Answer "" gives false.
    /// </summary>
    private static void OnOptionSelectedChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // The type pattern fails when the new value is null, so clearing OptionSelected to null
        // leaves IsPendingAnswer at whatever it was before.
        if (bindable is ResponseTemplate control && newValue is string newElement)
            control.IsPendingAnswer = !string.IsNullOrEmpty(newElement) || !string.IsNullOrEmpty(control.Answer);
    }

    /// <summary>
    /// This is the mirror of OnOptionSelectedChanged for Answer. The new answer comes from
    /// newValue, and the selection is read from the control's current OptionSelected, so both
    /// callbacks apply the same either-is-non-empty rule. As above, a null new value skips the
    /// update.
    /// </summary>
    private static void OnAnswerChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is ResponseTemplate control && newValue is string newElement)
            control.IsPendingAnswer = !string.IsNullOrEmpty(control.OptionSelected) || !string.IsNullOrEmpty(newElement);
    }


    /// <summary>
    /// PendingMessage is derived only here, and only when CoupleName changes. Changing the language
    /// later does not rebuild the message until the name changes again.
    /// </summary>
    private static void CoupleNamePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is ResponseTemplate control && newValue is string newElement)
        {
            // A null or empty name returns early, so PendingMessage keeps its previous text, or
            // null if no name has been set yet.
            if(string.IsNullOrEmpty(newElement)) return;

            // The translated text is used as a composite format string with the name as argument
            // 0. With the name "Sam", a {0} in that text becomes "Sam". Text without a placeholder
            // is used as it is.
            control.PendingMessage = string.Format(Translate.Text("WaitingForResponseFrom"), newElement);
        }
    }
    
    /// <summary>
    /// This is the common shape for the string properties below: a string type, a null default and
    /// OneWay binding, so values flow from the binding source into the control and not back.
    /// </summary>
    public static readonly BindableProperty AvatarProperty =
        BindableProperty.Create(propertyName: "Avatar",
            returnType: typeof(string),
            declaringType: typeof(ResponseTemplate),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

    /// <summary>
    /// Each wrapper in this class follows the same steps. It skips equal values, using ordinal
    /// comparison for strings, stores the value through SetValue, and then raises PropertyChanged.
    /// Bindings and XAML setters write through the BindableProperty directly, so they bypass this
    /// wrapper and its equality check.
    /// </summary>
    public string Avatar
    {
        get => (string)GetValue(AvatarProperty);
        set
        {
            if (string.Equals(Avatar, value, StringComparison.Ordinal)) return;
            SetValue(AvatarProperty, value);
            // With no argument, OnPropertyChanged takes the caller's member name, here "Avatar".
            // That matches the bindable property name, so listeners filtering on the name see it.
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty CoupleAvatarProperty =
        BindableProperty.Create(propertyName: "CoupleAvatar",
            returnType: typeof(string),
            declaringType: typeof(ResponseTemplate),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

    public string CoupleAvatar
    {
        get => (string)GetValue(CoupleAvatarProperty);
        set
        {
            if (string.Equals(CoupleAvatar, value, StringComparison.Ordinal)) return;
            SetValue(CoupleAvatarProperty, value);
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// Unlike the plain string properties, this one registers CoupleNamePropertyChanged. That makes
    /// it the only input that drives PendingMessage.
    /// </summary>
    public static readonly BindableProperty CoupleNameProperty =
        BindableProperty.Create(propertyName: "CoupleName",
            returnType: typeof(string),
            declaringType: typeof(ResponseTemplate),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: CoupleNamePropertyChanged);

    /// <summary>
    /// The ordinal check means a name differing only in letter case counts as a change and rebuilds
    /// PendingMessage.
    /// </summary>
    public string CoupleName
    {
        get => (string)GetValue(CoupleNameProperty);
        set
        {
            if (string.Equals(CoupleName, value, StringComparison.Ordinal)) return;
            SetValue(CoupleNameProperty, value);
            OnPropertyChanged();
        }
    }
    

    /// <summary>
    /// The control only stores Question. The XAML template decides how it is shown.
    /// </summary>
    public static readonly BindableProperty QuestionProperty =
        BindableProperty.Create(propertyName: "Question",
            returnType: typeof(string),
            declaringType: typeof(ResponseTemplate),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

    public string Question
    {
        get => (string)GetValue(QuestionProperty);
        set
        {
            if (string.Equals(Question, value, StringComparison.Ordinal)) return;
            SetValue(QuestionProperty, value);
            OnPropertyChanged();
        }
    }
 
    public static readonly BindableProperty CoupleQuestionProperty =
        BindableProperty.Create(propertyName: "CoupleQuestion",
            returnType: typeof(string),
            declaringType: typeof(ResponseTemplate),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

    public string CoupleQuestion
    {
        get => (string)GetValue(CoupleQuestionProperty);
        set
        {
            if (string.Equals(CoupleQuestion, value, StringComparison.Ordinal)) return;
            SetValue(CoupleQuestionProperty, value);
            OnPropertyChanged();
        }
    }
    

    /// <summary>
    /// This registers OnOptionSelectedChanged, which makes OptionSelected one of the two inputs
    /// that decide IsPendingAnswer.
    /// </summary>
    public static readonly BindableProperty OptionSelectedProperty =
        BindableProperty.Create(propertyName: "OptionSelected",
            returnType: typeof(string),
            declaringType: typeof(ResponseTemplate),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: OnOptionSelectedChanged);

    public string OptionSelected
    {
        get => (string)GetValue(OptionSelectedProperty);
        set
        {
            if (string.Equals(OptionSelected, value, StringComparison.Ordinal)) return;
            SetValue(OptionSelectedProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// This registers OnAnswerChanged, the second input to IsPendingAnswer.
    /// </summary>
    public static readonly BindableProperty AnswerProperty =
        BindableProperty.Create(propertyName: "Answer",
            returnType: typeof(string),
            declaringType: typeof(ResponseTemplate),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: OnAnswerChanged);

    public string Answer
    {
        get => (string)GetValue(AnswerProperty);
        set
        {
            if (string.Equals(Answer, value, StringComparison.Ordinal)) return;
            SetValue(AnswerProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// No callback is registered, so CoupleAnswer has no effect on IsPendingAnswer or
    /// PendingMessage.
    /// </summary>
    public static readonly BindableProperty CoupleAnswerProperty =
        BindableProperty.Create(propertyName: "CoupleAnswer",
            returnType: typeof(string),
            declaringType: typeof(ResponseTemplate),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: null);

    public string CoupleAnswer
    {
        get => (string)GetValue(CoupleAnswerProperty);
        set
        {
            if (string.Equals(CoupleAnswer, value, StringComparison.Ordinal)) return;
            SetValue(CoupleAnswerProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// OptionImage is stored as a string and passed to the template without any conversion here.
    /// </summary>
    public static readonly BindableProperty OptionImageProperty =
        BindableProperty.Create(propertyName: "OptionImage",
            returnType: typeof(string),
            declaringType: typeof(ResponseTemplate),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

    public string OptionImage
    {
        get => (string)GetValue(OptionImageProperty);
        set
        {
            if (string.Equals(OptionImage, value, StringComparison.Ordinal)) return;
            SetValue(OptionImageProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Both colour properties default to Colors.White until a binding or setter supplies another
    /// value.
    /// </summary>
    public static readonly BindableProperty PrimaryColorProperty =
        BindableProperty.Create(propertyName: "PrimaryColor",
            returnType: typeof(Microsoft.Maui.Graphics.Color),
            declaringType: typeof(ResponseTemplate),
            defaultValue: Colors.White,
            defaultBindingMode: BindingMode.OneWay);

    public Microsoft.Maui.Graphics.Color PrimaryColor
    {
        get => (Microsoft.Maui.Graphics.Color)GetValue(PrimaryColorProperty);
        set
        {
            // The static object.Equals accepts nulls on either side, so assigning null to a null
            // colour is skipped without an exception.
            if (Equals(PrimaryColor, value)) return;
            SetValue(PrimaryColorProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty LightColorProperty =
        BindableProperty.Create(propertyName: "LightColor",
            returnType: typeof(Microsoft.Maui.Graphics.Color),
            declaringType: typeof(ResponseTemplate),
            defaultValue: Colors.White,
            defaultBindingMode: BindingMode.OneWay);

    public Microsoft.Maui.Graphics.Color LightColor
    {
        get => (Microsoft.Maui.Graphics.Color)GetValue(LightColorProperty);
        set
        {
            if (Equals(LightColor, value)) return;
            SetValue(LightColorProperty, value);
            OnPropertyChanged();
        }
    }


    /// <summary>
    /// This enum is nested in the control, so code outside the class refers to it as
    /// ResponseTemplate.SizeEnum.
    /// </summary>
    public enum SizeEnum
    {
        Small,
        Big
    }

    /// <summary>
    /// Size defaults to Small when nothing is bound.
    /// </summary>
    public static readonly BindableProperty SizeProperty =
        BindableProperty.Create(propertyName: "Size",
            returnType: typeof(SizeEnum),
            declaringType: typeof(ResponseTemplate),
            defaultValue: SizeEnum.Small,
            defaultBindingMode: BindingMode.OneWay);

    public SizeEnum Size
    {
        get => (SizeEnum)GetValue(SizeProperty);
        set
        {
            if (Size == value) return;
            SetValue(SizeProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The bindable property field is private, unlike most others here. Its value is computed by
    /// the OptionSelected and Answer callbacks.
    /// </summary>
    private static readonly BindableProperty IsPendingAnswerProperty =
        BindableProperty.Create(propertyName: "IsPendingAnswer",
            returnType: typeof(bool),
            declaringType: typeof(ResponseTemplate),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay);

    /// <summary>
    /// The setter is public, so any assigned value stands only until the next change to
    /// OptionSelected or Answer recomputes it.
    /// </summary>
    public bool IsPendingAnswer
    {
        get => (bool)GetValue(IsPendingAnswerProperty);
        set
        {
            if (IsPendingAnswer == value) return;
            SetValue(IsPendingAnswerProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty CategoryImageProperty =
        BindableProperty.Create(propertyName: "CategoryImage",
            returnType: typeof(string),
            declaringType: typeof(ResponseTemplate),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

    public string CategoryImage
    {
        get => (string)GetValue(CategoryImageProperty);
        set
        {
            if (string.Equals(CategoryImage, value, StringComparison.Ordinal)) return;
            SetValue(CategoryImageProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// CategoryLevel is an int that defaults to 0. The control applies no range check.
    /// </summary>
    public static readonly BindableProperty CategoryLevelProperty =
        BindableProperty.Create(propertyName: "CategoryLevel",
            returnType: typeof(int),
            declaringType: typeof(ResponseTemplate),
            defaultValue: 0,
            defaultBindingMode: BindingMode.OneWay);

    public int CategoryLevel
    {
        get => (int)GetValue(CategoryLevelProperty);
        set
        {
            if (CategoryLevel == value) return;
            SetValue(CategoryLevelProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty CategoryNameProperty =
        BindableProperty.Create(propertyName: "CategoryName",
            returnType: typeof(string),
            declaringType: typeof(ResponseTemplate),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

    public string CategoryName
    {
        get => (string)GetValue(CategoryNameProperty);
        set
        {
            if (string.Equals(CategoryName, value, StringComparison.Ordinal)) return;
            SetValue(CategoryNameProperty, value);
            OnPropertyChanged();
        }
    }


    public static readonly BindableProperty ActivityNameProperty =
        BindableProperty.Create(propertyName: "ActivityName",
            returnType: typeof(string),
            declaringType: typeof(ResponseTemplate),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

    public string ActivityName
    {
        get => (string)GetValue(ActivityNameProperty);
        set
        {
            if (string.Equals(ActivityName, value, StringComparison.Ordinal)) return;
            SetValue(ActivityNameProperty, value);
            OnPropertyChanged();
        }
    }


    /// <summary>
    /// The field is private and its value is written by CoupleNamePropertyChanged. It stays null
    /// until a non-empty CoupleName arrives.
    /// </summary>
    private static readonly BindableProperty PendingMessageProperty =
        BindableProperty.Create(propertyName: "PendingMessage",
            returnType: typeof(string),
            declaringType: typeof(ResponseTemplate),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

    /// <summary>
    /// A direct assignment here is overwritten the next time CoupleName changes to a non-empty
    /// value.
    /// </summary>
    public string PendingMessage
    {
        get => (string)GetValue(PendingMessageProperty);
        set
        {
            if (string.Equals(PendingMessage, value, StringComparison.Ordinal)) return;
            SetValue(PendingMessageProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The return type is a nullable enum with a default of Text, so null is a valid stored value
    /// distinct from Text.
    /// </summary>
    public static readonly BindableProperty LayoutOptionTypeProperty =
        BindableProperty.Create(propertyName: "LayoutOptionType",
            returnType: typeof(LayoutOptionTypeEnum?),
            declaringType: typeof(ResponseTemplate),
            defaultValue: LayoutOptionTypeEnum.Text,
            defaultBindingMode: BindingMode.OneWay);

    public LayoutOptionTypeEnum? LayoutOptionType
    {
        get => (LayoutOptionTypeEnum?)GetValue(LayoutOptionTypeProperty);
        set
        {
            // Lifted equality on the nullable enum treats null == null as equal, so repeated null
            // assignments are skipped.
            if (LayoutOptionType == value) return;
            SetValue(LayoutOptionTypeProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// This and the following bool flags default to false and are only stored. Their meaning lies
    /// in the XAML template.
    /// </summary>
    public static readonly BindableProperty DatingCardAnswerProperty =
        BindableProperty.Create(propertyName: "DatingCardAnswer",
            returnType: typeof(bool),
            declaringType: typeof(ResponseTemplate),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay);

    public bool DatingCardAnswer
    {
        get => (bool)GetValue(DatingCardAnswerProperty);
        set
        {
            if (DatingCardAnswer == value) return;
            SetValue(DatingCardAnswerProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty ShowMeAnswerProperty =
        BindableProperty.Create(propertyName: "ShowMeAnswer",
            returnType: typeof(bool),
            declaringType: typeof(ResponseTemplate),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay);

    public bool ShowMeAnswer
    {
        get => (bool)GetValue(ShowMeAnswerProperty);
        set
        {
            if (ShowMeAnswer == value) return;
            SetValue(ShowMeAnswerProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty ShowTitleHeaderProperty =
        BindableProperty.Create(propertyName: "ShowTitleHeader",
            returnType: typeof(bool),
            declaringType: typeof(ResponseTemplate),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay);

    public bool ShowTitleHeader
    {
        get => (bool)GetValue(ShowTitleHeaderProperty);
        set
        {
            if (ShowTitleHeader == value) return;
            SetValue(ShowTitleHeaderProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty IsFromNotificationProperty =
        BindableProperty.Create(propertyName: "IsFromNotification",
            returnType: typeof(bool),
            declaringType: typeof(ResponseTemplate),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay);

    public bool IsFromNotification
    {
        get => (bool)GetValue(IsFromNotificationProperty);
        set
        {
            if (IsFromNotification == value) return;
            SetValue(IsFromNotificationProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty UserNameProperty =
        BindableProperty.Create(propertyName: "UserName",
            returnType: typeof(string),
            declaringType: typeof(ResponseTemplate),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

    public string UserName
    {
        get => (string)GetValue(UserNameProperty);
        set
        {
            if (string.Equals(UserName, value, StringComparison.Ordinal)) return;
            SetValue(UserNameProperty, value);
            OnPropertyChanged();
        }
    }
    
    public static readonly BindableProperty IsCoupleAnswerProperty =
        BindableProperty.Create(propertyName: "IsCoupleAnswer",
            returnType: typeof(bool),
            declaringType: typeof(ResponseTemplate),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay);

    /// <summary>
    /// The wrapper is typed bool? over a property registered as bool with a default of false, so
    /// the getter reads false until a value is stored.
    /// </summary>
    public bool? IsCoupleAnswer
    {
        get => (bool)GetValue(IsCoupleAnswerProperty);
        set
        {
            // Nullable comparison means assigning the current value, including false to the
            // default, returns without notifying.
            if (IsCoupleAnswer == value) return;
            SetValue(IsCoupleAnswerProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty IsAnswerLikedProperty =
        BindableProperty.Create(propertyName: "IsAnswerLiked",
            returnType: typeof(bool),
            declaringType: typeof(ResponseTemplate),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay);

    /// <summary>
    /// IsAnswerLiked uses the same bool? wrapper over a bool property as IsCoupleAnswer. It also
    /// reads false until set.
    /// </summary>
    public bool? IsAnswerLiked
    {
        get => (bool)GetValue(IsAnswerLikedProperty);
        set
        {
            if (IsAnswerLiked == value) return;
            SetValue(IsAnswerLikedProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty IsMyAnswerLikedProperty =
        BindableProperty.Create(propertyName: "IsMyAnswerLiked",
            returnType: typeof(bool),
            declaringType: typeof(ResponseTemplate),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay);

    /// <summary>
    /// IsMyAnswerLiked has the same shape. It is kept separate from IsAnswerLiked, so the two liked
    /// flags can differ.
    /// </summary>
    public bool? IsMyAnswerLiked
    {
        get => (bool)GetValue(IsMyAnswerLikedProperty);
        set
        {
            if (IsMyAnswerLiked == value) return;
            SetValue(IsMyAnswerLikedProperty, value);
            OnPropertyChanged();
        }
    }
    
    
    /// <summary>
    /// This is the only property with TwoWay as its default binding mode. When the control or its
    /// template sets AnimateHearts, the new value is pushed back to the bound source.
    /// </summary>
    public static readonly BindableProperty AnimateHeartsProperty =
        BindableProperty.Create(propertyName: "AnimateHearts",
            returnType: typeof(bool),
            declaringType: typeof(ResponseTemplate),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay);

    public bool AnimateHearts
    {
        get => (bool)GetValue(AnimateHeartsProperty);
        set
        {
            if (AnimateHearts == value) return;
            SetValue(AnimateHeartsProperty, value);
            OnPropertyChanged();
        }
    }


    /// <summary>
    /// Created with positional arguments only, this property has a null default and the default
    /// OneWay mode. Command stays null until bound or assigned.
    /// </summary>
    public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(DelegateCommand),
        typeof(ResponseTemplate));

    public DelegateCommand Command
    {
        get => (DelegateCommand)GetValue(CommandProperty);
        set
        {
            // If the same command instance is assigned again, the setter returns early without
            // raising PropertyChanged.
            if (Equals(Command, value)) return;
            SetValue(CommandProperty, value);
            OnPropertyChanged();
        }
    }
    
    
    /// <summary>
    /// LikeCommand is a separate command slot with the same null default. The template decides
    /// which element invokes it.
    /// </summary>
    public static readonly BindableProperty LikeCommandProperty = BindableProperty.Create("LikeCommand", typeof(DelegateCommand),
        typeof(ResponseTemplate));

    public DelegateCommand LikeCommand
    {
        get => (DelegateCommand)GetValue(LikeCommandProperty);
        set
        {
            if (Equals(LikeCommand, value)) return;
            SetValue(LikeCommandProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// HeaderClickCommand is the third command slot. Like the others, it is not wired to any
    /// property inside this class.
    /// </summary>
    public static readonly BindableProperty HeaderClickCommandProperty =
        BindableProperty.Create("HeaderClickCommand", typeof(DelegateCommand),
            typeof(ResponseTemplate));

    public DelegateCommand HeaderClickCommand
    {
        get => (DelegateCommand)GetValue(HeaderClickCommandProperty);
        set
        {
            if (Equals(HeaderClickCommand, value)) return;
            SetValue(HeaderClickCommandProperty, value);
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// Dispose sets the three command properties to null through their wrappers, which drops the
    /// control's references to the command objects. All other property values are left as they are.
    /// Calling Dispose again finds the commands already null, so the equality checks return early.
    /// </summary>
    public void Dispose()
    {
        
        Command = null;
        LikeCommand = null;
        HeaderClickCommand = null;
    }
    
}
