/*
 * Shows rules for a journey activity and fills in a default localized title from the activity's
 * topic type. Both properties are bindable, and their setters skip writing when the value is
 * unchanged. Changing TopicType runs OnTopicTypeChanged, which writes a title only while TitleText
 * is null or empty. Set TitleText before TopicType to keep a custom title.
 */
using velvivan.Constants;
using Enums = velvivan.Constants.Enums;
using velvivan.Libraries.i18n;

namespace velvivan.Views.Journeys.Templates;

public partial class ActivityRulesTemplate : TemplatedView {

    /// <summary>
    /// The changed-callback fires only when the stored value actually changes, so a view left at
    /// the ActivityBase default never gets a default title.
    /// </summary>
    public static readonly BindableProperty TopicTypeProperty = BindableProperty.Create(nameof(TopicType), typeof(Constants.Enums.TopicEnum), typeof(ActivityRulesTemplate), Constants.Enums.TopicEnum.ActivityBase, BindingMode.TwoWay, null, OnTopicTypeChanged);
    public static readonly BindableProperty TitleTextProperty = BindableProperty.Create(nameof(TitleText), typeof(string), typeof(ActivityRulesTemplate), null, BindingMode.TwoWay, null);

    public Enums.TopicEnum TopicType {
        get => (Enums.TopicEnum)GetValue(TopicTypeProperty);
        set {
            // Returning early avoids a redundant SetValue and a second OnPropertyChanged
            // notification for the same value.
            if (TopicType == value) {
                return;
            }
            SetValue(TopicTypeProperty, value);
            OnPropertyChanged();
        }
    }

    public string TitleText {
        get => (string)GetValue(TitleTextProperty);
        set {
            if (string.Equals(TitleText, value, StringComparison.Ordinal)) {
                return;
            }
            SetValue(TitleTextProperty, value);
            OnPropertyChanged();
        }
    }

    public ActivityRulesTemplate() {
        InitializeComponent();
    }

    /// <summary>
    /// Static callback for TopicTypeProperty; it ignores other bindables and non-enum values.
    /// </summary>
    private static void OnTopicTypeChanged(BindableObject bindable, object oldValue, object newValue) {
        if (bindable is not ActivityRulesTemplate template || newValue is not Enums.TopicEnum topicTypeValue) {
            return;
        }

        // An existing title blocks the default. This also holds after a first default: setting
        // ActivityComplete and then ActivitySelect keeps the "CompleteTheSentence" text.
        if (!string.IsNullOrEmpty(template.TitleText)) {
            return;
        }

        // Topic values not listed below leave TitleText empty.
        switch (topicTypeValue) {
            case Enums.TopicEnum.ActivityBase:
            case Enums.TopicEnum.ActivitySelect:
            case Enums.TopicEnum.ActivitySelectRandom:
            case Enums.TopicEnum.ActivitySelectAndMatch:
            case Enums.TopicEnum.ActivitySelectAndMatchIndividual:
            case Enums.TopicEnum.ActivitySelectAndMatchRelationship:
            case Enums.TopicEnum.ActivitySurprise:
            case Enums.TopicEnum.ActivityChallenge:
            case Enums.TopicEnum.ActivitySelectMultipleCategorized:
            case Enums.TopicEnum.ActivitySelectMultipleRandom:
            case Enums.TopicEnum.ActivityWish:
            case Enums.TopicEnum.ActivityDare:
            case Enums.TopicEnum.ActivitySelectRandomOrCreteCustomOption:
            case Enums.TopicEnum.ActivitySpeedCall: 
            case Enums.TopicEnum.ActivitySelfEvaluation: {
                // Assigning through the property setter keeps its equality check and change
                // notification.
                template.TitleText = Translate.Text("SelectAnOption");
                break;
            }
            case Enums.TopicEnum.ActivityComplete: {
                template.TitleText = Translate.Text("CompleteTheSentence");
                break;
            }
            case Enums.TopicEnum.ActivitySelectAndComplete:
            case Enums.TopicEnum.ActivitySelectAndCompleteRandom: {
                template.TitleText = Translate.Text("SelectOptionCompleteSentence");
                break;
            }
        }

    }
}
