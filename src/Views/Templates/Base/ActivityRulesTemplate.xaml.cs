/*
 * Shows the rules heading of an activity as a templated view, with a title and a topic kind held
 * in two-way bindable properties. When the topic changes, the callback fills an empty Title with a
 * translated text picked by topic. A Title that is already set is kept, so a custom title must be
 * set before TopicType to survive. Both setters skip writes of an equal value.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using Frame = Microsoft.Maui.Controls.Frame;

namespace velvivan.Views.Templates.Base;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ActivityRulesTemplate : TemplatedView
{
    public TopicEnum TopicType
    {
        get => (TopicEnum)GetValue(TopicTypeProperty);
        set
        {
            // Returning on an equal value skips SetValue, so leaving TopicType at its default
            // ActivityBase never runs the callback and never fills a title.
            if (TopicType == value)
            {
                return;
            }

            SetValue(TopicTypeProperty, value);
            OnPropertyChanged(nameof(TopicType));
        }
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set
        {
            if (string.Equals(Title, value))
            {
                return;
            }

            SetValue(TitleProperty, value);
            OnPropertyChanged(nameof(Title));
        }
    }

    #region Constructors
    public ActivityRulesTemplate()
    {
        InitializeComponent();
    }
    #endregion
    
    #region Bindable Properties
    public static readonly BindableProperty TopicTypeProperty = BindableProperty.Create(
        nameof(TopicType),
        typeof(TopicEnum),
        typeof(ActivityRulesTemplate),
        TopicEnum.ActivityBase,
        BindingMode.TwoWay,
        null,
        OnTopicTypeChanged
    );

    private static void OnTopicTypeChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Ignores calls on any other bindable object or a value that is not a TopicEnum.
        if (bindable is not ActivityRulesTemplate template || newValue is not TopicEnum topicType)
        {
            return;
        }

        // A non-empty Title wins: if "Rules" is set first, a later topic change leaves it as it
        // is.
        if (!string.IsNullOrEmpty(template.Title))
        {
            return;
        }
        
        switch(topicType)
        {
            case TopicEnum.ActivityBase:
            case TopicEnum.ActivitySelect:
            case TopicEnum.ActivitySelectRandom:
            case TopicEnum.ActivitySelectAndMatch:
            case TopicEnum.ActivitySelectAndMatchIndividual:
            case TopicEnum.ActivitySelectAndMatchRelationship:
            case TopicEnum.ActivitySurprise:
            case TopicEnum.ActivityChallenge:
            case TopicEnum.ActivitySelectMultipleCategorized:
            case TopicEnum.ActivitySelectMultipleRandom:
            case TopicEnum.ActivityWish:
            case TopicEnum.ActivityDare:
            case TopicEnum.ActivitySelectRandomOrCreteCustomOption:
            case TopicEnum.ActivitySpeedCall:
            case TopicEnum.ActivitySelfEvaluation:
                template.Title = Translate.Text("SelectAnOption");
                break;

            case TopicEnum.ActivityComplete:
                template.Title = Translate.Text("CompleteTheSentence");
                break;
            
            case TopicEnum.ActivitySelectAndComplete:
            case TopicEnum.ActivitySelectAndCompleteRandom:
                template.Title = Translate.Text("SelectOptionCompleteSentence");
                break;
            
            // Coupon topics keep Title as it is, which is null or empty here, so the heading shows
            // no text.
            case TopicEnum.ActivitySelectRandomCoupon:
                break;

            // Any topic not listed above falls back to the same key as the first group.
            default:
                template.Title = Translate.Text("SelectAnOption");
                break;
        }
    }

    /// <summary>
    /// The default of null makes an unset title count as empty for the topic callback.
    /// </summary>
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(
        nameof(Title),
        typeof(string),
        typeof(ActivityRulesTemplate),
        null,
        BindingMode.TwoWay);
    #endregion
}
