/*
 * A view model for a page where the user answers one activity, whose kind is given by the
 * activity's topic type. On first navigation it loads the activity by id. As the user picks an
 * option and types, it enables sending according to that topic type, then posts the answer. After
 * a successful post it shows match feedback and a dating follow-up popup and navigates back. The
 * shared state is UserActivity, OptionSelected, AnswerText and the selection and answer flags, and
 * OnNavigatedFrom hands the outcome back to the previous page through navigation parameters.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants;
using velvivan.Constants.Enums;
using velvivan.Libraries;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Session;
using velvivan.Models.Activities;
using velvivan.Models.Categories;
using velvivan.Models.Dialogs;
using velvivan.Models.User;
using velvivan.Models.UserActivity;
using velvivan.Utils;
using velvivan.Views.Dialogs;
using Microsoft.AppCenter.Crashes;

namespace velvivan.ViewModels.Journeys;

/// <summary>
/// Defines the <see cref="UserActivitiesPageViewModel" />.
/// </summary>
public class UserActivitiesPageViewModel : ViewModelBase
{
    private readonly ICategorySource _categorySource;

    private readonly IUserActivitySource _userActivitySource;

    /// <summary>
    /// Topics for which CheckOptionMatchIndividual compares the user's chosen option with the
    /// couple-selected option on the stored answer. Any other topic skips the match popup.
    /// </summary>
    private readonly List<TopicEnum> _topicWithMatch = new()
    {
        TopicEnum.ActivitySelectAndMatch,
        TopicEnum.ActivitySelectAndMatchIndividual,
        TopicEnum.ActivitySelectAndMatchRelationship
    };

    /// <summary>
    /// Set true once the activity loads and false after a successful send, so options can't be
    /// changed once an answer is stored.
    /// </summary>
    private bool _canActivitySelect;

    /// <summary>
    /// True when the page was opened with a "Dating" parameter. It gates the popup in
    /// FinishDatingActivity.
    /// </summary>
    private bool _isDatingActivity;

    /// <summary>
    /// Set only when a non-couple user accepts the dating popup. OnNavigatedFrom reads it to add
    /// the "LinkAction" parameter.
    /// </summary>
    private bool _linkCouple;

    private CategoryModel _category;

    private OptionsModel _optionSelected;

    private UserActivityModel _userActivity;

    private bool _isAnswerActivity;

    private bool _isFocusAnswerEntry;

    private bool _isNextActivityEnabled;

    private bool _isSendActivityEnabled;

    private string _answerText;

    private DelegateCommand _sendActivityCommand;

    private DelegateCommand<OptionsModel> _optionSelectedCommand;

    private DelegateCommand<string> _textChangeCommand;

    private bool CanActivitySelect
    {
        get => _canActivitySelect;
        set
        {
            if ( _canActivitySelect == value ) return;
            _canActivitySelect = value;
            OnPropertyChanged();
        }
    }

    private bool IsDatingActivity
    {
        get => _isDatingActivity;
        set
        {
            if ( _isDatingActivity == value ) return;
            _isDatingActivity = value;
            OnPropertyChanged();
        }
    }

    private bool LinkCouple
    {
        get => _linkCouple;
        set
        {
            if ( _linkCouple == value ) return;
            _linkCouple = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets the Category.
    /// </summary>
    public CategoryModel Category
    {
        get => _category;
        set
        {
            if ( Equals( _category, value ) ) return;
            _category = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets the OptionSelected.
    /// </summary>
    public OptionsModel OptionSelected
    {
        get => _optionSelected;
        set
        {
            if ( Equals( _optionSelected, value ) ) return;
            _optionSelected = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets the UserActivity.
    /// </summary>
    public UserActivityModel UserActivity
    {
        get => _userActivity;
        set
        {
            if ( Equals( _userActivity, value ) ) return;
            _userActivity = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether IsAnswerActivity.
    /// </summary>
    public bool IsAnswerActivity
    {
        get => _isAnswerActivity;
        set
        {
            if ( _isAnswerActivity == value ) return;
            _isAnswerActivity = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether IsFocusAnswerEntry.
    /// </summary>
    public bool IsFocusAnswerEntry
    {
        get => _isFocusAnswerEntry;
        set
        {
            if ( _isFocusAnswerEntry == value ) return;
            _isFocusAnswerEntry = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether IsNextActivityEnabled.
    /// </summary>
    public bool IsNextActivityEnabled
    {
        get => _isNextActivityEnabled;
        set
        {
            if ( _isNextActivityEnabled == value ) return;
            _isNextActivityEnabled = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether IsSendActivityEnabled.
    /// </summary>
    public bool IsSendActivityEnabled
    {
        get => _isSendActivityEnabled;
        set
        {
            if ( _isSendActivityEnabled == value ) return;
            _isSendActivityEnabled = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets the AnswerText.
    /// </summary>
    public string AnswerText
    {
        get => _answerText;
        set
        {
            // Ordinal comparison means a notification fires only when the text differs character
            // for character, with no culture rules applied.
            if ( string.Equals( _answerText, value, StringComparison.Ordinal ) ) return;
            _answerText = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets the SendActivityCommand.
    /// </summary>
    public DelegateCommand SendActivityCommand
    {
        get => _sendActivityCommand;
        set
        {
            if ( Equals( _sendActivityCommand, value ) ) return;
            _sendActivityCommand = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets the OptionSelectedCommand.
    /// </summary>
    public DelegateCommand<OptionsModel> OptionSelectedCommand
    {
        get => _optionSelectedCommand;
        set
        {
            if ( Equals( _optionSelectedCommand, value ) ) return;
            _optionSelectedCommand = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets the TextChangeCommand.
    /// </summary>
    public DelegateCommand< string > TextChangeCommand
    {
        get => _textChangeCommand;
        set
        {
            if ( Equals( _textChangeCommand, value ) ) return;
            _textChangeCommand = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UserActivitiesPageViewModel" /> class.
    /// </summary>
    /// <param name="navigationService">The navigationService<see cref="INavigationService" />.</param>
    /// <param name="eventAggregator">The eventAggregator<see cref="IEventAggregator" />.</param>
    /// <param name="popupService">The popupService<see cref="IPopupService" />.</param>
    /// <param name="userSource">The userSource<see cref="IUserSource" />.</param>
    /// <param name="categorySource">The categorySource<see cref="ICategorySource" />.</param>
    /// <param name="userActivitySource">The userActivitySource<see cref="IUserActivitySource" />.</param>
    public UserActivitiesPageViewModel( INavigationService navigationService, IEventAggregator eventAggregator, IPopupService popupService, IUserSource userSource, ICategorySource categorySource, IUserActivitySource userActivitySource ) : base(
        navigationService, eventAggregator, popupService, userSource )
    {
        _categorySource = categorySource;
        _userActivitySource = userActivitySource;
        // The async lambdas run as fire-and-forget: DelegateCommand does not wait for the returned
        // task, so a second tap can start while the first send or text check is still running.
        OptionSelectedCommand = new DelegateCommand<OptionsModel>( OptionSelectedAction );
        SendActivityCommand = new DelegateCommand( async () => await SendActivityAction() );
        TextChangeCommand = new DelegateCommand<string>( async ( x ) => await TextChangeAction( x ) );
    }

    /// <summary>
    /// The OnAppearing.
    /// </summary>
    public override void OnAppearing()
    {
        base.OnAppearing();
        // Requests the light app style through the event aggregator each time the page appears,
        // not only on first load.
        AppStyleStatusHelper.Change( EventAggregator, AppStyle.Light );
    }

    /// <summary>
    /// The OnNavigatedTo.
    /// </summary>
    /// <param name="parameters">The parameters<see cref="INavigationParameters" />.</param>
    public override async void OnNavigatedTo( INavigationParameters parameters )
    {
        // Only a new navigation loads data. Returning to this page by back navigation keeps the
        // current state and does not reload.
        switch ( parameters.GetNavigationMode() )
        {
            case NavigationMode.New:
                await RunSafe( LoadPage( parameters ), true, string.Empty );
                break;
        }
    }

    /// <summary>
    /// The OnNavigatedFrom.
    /// </summary>
    /// <param name="parameters">The parameters<see cref="INavigationParameters" />.</param>
    public override void OnNavigatedFrom( INavigationParameters parameters )
    {
        // Nothing is passed back unless the inherited IsAnswer flag was set by a successful update
        // in SendActivityToBack during this visit.
        if ( !IsAnswer ) return;
        if ( LinkCouple ) parameters.Add( "LinkAction", "Link" );
        parameters.Add( "ResponseSent", IsAnswer );
        parameters.Add( "Action", "ReloadCardsAndInit" );
        // With no loaded activity there is no id to invalidate, so the method returns right after
        // adding the parameters.
        if ( UserActivity == null ) return;

        try
        {
            // Clears the source's cache for this activity id. A failure here is only reported to
            // crash tracking and does not stop navigation.
            _userActivitySource.InvalidateCache( UserActivity.Id );
        }
        catch ( Exception e )
        {
            Crashes.TrackError( e );
        }

        base.OnNavigatedFrom( parameters );
    }

    /// <summary>
    /// The LoadPage.
    /// </summary>
    /// <param name="parameters">The parameters<see cref="INavigationParameters"/>.</param>
    /// <returns>The <see cref="Task"/>.</returns>
    private async Task LoadPage( INavigationParameters parameters )
    {
        // A caller-supplied Category is used as is. When only an ObjectId is given, the category
        // is fetched after loading from the activity's category id.
        if ( parameters.ContainsKey( "Category" ) )
        {
            Category = parameters.GetValue<CategoryModel>( "Category" );
        }

        // A passed UserActivity is used only for its Id. The model is reloaded through the source,
        // and in this branch Category is not fetched.
        if ( parameters.ContainsKey( "UserActivity" ) )
        {
            var userActivity = parameters.GetValue<UserActivityModel>( "UserActivity" );
            await LoadAndCreateUserActivities( userActivity.Id );
        }
        else
        {
            if ( parameters.ContainsKey( "ObjectId" ) )
            {
                var objectId = parameters.GetValue<int>( "ObjectId" );
                await LoadAndCreateUserActivities( objectId );

                if ( UserActivity?.Activity?.Category != null )
                {
                    Category = await _categorySource.GetCategory( UserActivity.Activity.Category.Value );
                }
            }
        }

        // Only the presence of the "Dating" key matters; its value is ignored.
        IsDatingActivity = parameters.ContainsKey( "Dating" );
    }

    /// <summary>
    /// The LoadAndCreateUserActivities.
    /// </summary>
    /// <param name="id">The id<see cref="int"/>.</param>
    /// <returns>The <see cref="Task"/>.</returns>
    private async Task LoadAndCreateUserActivities( int id )
    {
        // With no logged-in user the load is skipped. UserActivity stays null and
        // CanActivitySelect stays false, so option taps and sends do nothing.
        if ( User == null ) return;
        UserActivity = await _userActivitySource.Get( id, User );

        CanActivitySelect = true;
    }

    /// <summary>
    /// The SendActivityAction.
    /// </summary>
    /// <returns>The <see cref="Task"/>.</returns>
    private async Task SendActivityAction()
    {
        // A missing activity or a failed inherited connection check ends the send silently, with
        // no popup.
        if ( UserActivity == null || !IsConnectionInternet() ) return;

        // Checks that the inputs this topic requires are present. If they are not, an information
        // popup explains that the activity can't be sent yet.
        if ( CheckIfUserResponded() )
        {
            var answer = CreateAnswerObject();
            await RunSafe( SendActivityToBack( UserActivity, answer ), true, string.Empty );
            // IsAnswerActivity becomes true only through a successful update in
            // SendActivityToBack, so after a failed update the page stays open. The order is match
            // feedback, then the dating popup, then going back.
            if ( IsAnswerActivity )
            {
                await CheckOptionMatchIndividual( UserActivity, answer );
                await FinishDatingActivity();
                await GoBack(displayError: false);
            }
        }
        else
        {
            var popupParameters = new PopupParameters
            {
                Title = Translate.Text( "Information" ),
                Message = Translate.Text( "CannotSendActivity" ),
                ButtonText = Translate.Text( "Ok" )
            };

            await PopupService.Show( new InformationPopup( popupParameters ) );
        }
    }

    /// <summary>
    /// The TextChangeAction.
    /// </summary>
    /// <param name="answerText">The anwserText<see cref="string"/>.</param>
    /// <returns>The <see cref="Task"/>.</returns>
    private async Task TextChangeAction( string answerText )
    {
        // Each keystroke waits half a second before being checked. Earlier calls are not
        // cancelled, so every call still runs and the last one to finish sets the button state.
        await Task.Delay( 500 );
        var isNullOrWhiteSpace = string.IsNullOrWhiteSpace( answerText );
        var isNull = string.IsNullOrEmpty( answerText );
        // Empty or whitespace text returns here without touching IsSendActivityEnabled, so the
        // button keeps its previous state.
        if ( isNullOrWhiteSpace || isNull || UserActivity == null ) return;
        var control = UserActivity?.Activity?.EnumResourceType;
        // Text must be at least two characters long: "a" gives false and "ab" gives true.
        var hasTextValid = !isNullOrWhiteSpace && !isNull && answerText.Length > 1;

        // Topics not listed here ignore text changes; for them, picking an option enables sending.
        switch ( control )
        {
            case TopicEnum.ActivityComplete:
                IsSendActivityEnabled = hasTextValid;
                break;
            case TopicEnum.ActivitySelectAndComplete:
            case TopicEnum.ActivitySelectAndCompleteRandom:
                IsSendActivityEnabled = OptionSelected != null && hasTextValid;
                break;
        }
    }

    /// <summary>
    /// The SendActivityToBack.
    /// </summary>
    /// <param name="userActivity">The userActivity<see cref="UserActivityModel"/>.</param>
    /// <param name="answer">The answer<see cref="Dictionary{string, object?}"/>.</param>
    /// <returns>The <see cref="Task"/>.</returns>
    private async Task SendActivityToBack( UserActivityModel userActivity, Dictionary<string, object?> answer )
    {
        // Update reports success as a bool. On false a generic alert is shown and the flags stay
        // unchanged, so the user can try again.
        var response = await _userActivitySource.Update( userActivity.Id, answer );
        if ( response )
        {
            // After success, sending is disabled, the next step is enabled and option selection is
            // locked through CanActivitySelect.
            IsSendActivityEnabled = false;
            IsNextActivityEnabled = true;
            IsAnswer = true;
            IsAnswerActivity = true;
            CanActivitySelect = false;
            return;
        }

        await DisplayAlertPopup( "", "" );
    }

    /// <summary>
    /// The OptionSelectedAction.
    /// </summary>
    /// <param name="optionSelected">The optionSelected<see cref="OptionsModel"/>.</param>
    private void OptionSelectedAction( OptionsModel optionSelected )
    {
        // Taps before the activity loads, or after a successful send, are ignored.
        if ( !CanActivitySelect ) return;

        var options = UserActivity?.Activity?.Options;
        if ( options == null ) return;


        // Single-select: only options whose Id equals the tapped one are marked. If several share
        // that Id, Find still returns the first marked one.
        foreach ( var option in options )
        {
            option.Selected = option.Id == optionSelected.Id;
        }

        OptionSelected = options.Find( x => x.Selected );
        var control = UserActivity?.Activity?.EnumResourceType;

        // Select-and-complete topics also need text of at least two characters, the same rule as
        // TextChangeAction. If the text is not yet valid, focus moves to the answer entry so the
        // user can type.
        switch ( control )
        {
            case TopicEnum.ActivitySelectAndComplete:
            case TopicEnum.ActivitySelectAndCompleteRandom:
                var hasTextValid = !string.IsNullOrWhiteSpace( AnswerText ) && !string.IsNullOrEmpty( AnswerText ) && AnswerText.Length > 1;
                IsSendActivityEnabled = hasTextValid;
                if ( !IsSendActivityEnabled )
                    IsFocusAnswerEntry = true;
                break;
            // Every other topic, including the match topics, can be sent as soon as an option is
            // picked.
            default:
                IsSendActivityEnabled = true;
                break;
        }
    }

    /// <summary>
    /// The CheckIfUserResponded.
    /// </summary>
    /// <returns>The <see cref="bool"/>.</returns>
    private bool CheckIfUserResponded()
    {
        // This check mirrors the enable rules but is looser on text: any non-whitespace text
        // passes, so a single character is enough here while TextChangeAction needs two.
        if ( UserActivity == null ) return false;
        var control = UserActivity?.Activity?.EnumResourceType;
        var resultOption = OptionSelected != null;
        var resultAnswer = !string.IsNullOrWhiteSpace( AnswerText );

        switch ( control )
        {
            case TopicEnum.ActivityComplete:
                return resultAnswer;
            case TopicEnum.ActivitySelectAndComplete:
            case TopicEnum.ActivitySelectAndCompleteRandom:
                return resultAnswer && resultOption;
            default:
                // The default covers the match topics and a null or unknown type: only a chosen
                // option is required.
                return resultOption;
        }
    }

    /// <summary>
    /// The CreateAnswerObject.
    /// </summary>
    /// <returns>The <see cref="Dictionary{string, object?}"/>.</returns>
    private Dictionary<string, object?> CreateAnswerObject()
    {
        // The result has the shape {"answer": {"selected_option": id or null, "response" or
        // "custom_option": text}}. For example, option 7 with text "hi" gives {"answer":
        // {"selected_option": 7, "response": "hi"}}.
        var package = new Dictionary<string, object?>();
        var answer = new Dictionary<string, object?>();

        // Without an activity the package has no "answer" key. SendActivityAction has already
        // checked for that case before calling here.
        if ( UserActivity == null ) return package;
        var control = UserActivity.Activity?.EnumResourceType == TopicEnum.ActivitySelectRandomOrCreteCustomOption;

        answer.Add( "selected_option", OptionSelected?.Id );
        // For ActivitySelectRandomOrCreteCustomOption the text goes under "custom_option"; for
        // every other topic it goes under "response". AnswerText may be null.
        answer.Add( control ? "custom_option" : "response", AnswerText );

        package.Add( "answer", answer );
        return package;
    }

    /// <summary>
    /// The CheckOptionMatchIndividual.
    /// </summary>
    /// <param name="userActivity">The userActivity<see cref="UserActivityModel"/>.</param>
    /// <param name="answer">The answer<see cref="IReadOnlyDictionary{string, object?}"/>.</param>
    /// <returns>The <see cref="Task"/>.</returns>
    private async Task CheckOptionMatchIndividual( UserActivityModel userActivity, IReadOnlyDictionary<string, object?> answer )
    {
        var control = userActivity.Activity?.EnumResourceType;
        if ( control == null || !_topicWithMatch.Contains( control.Value ) ) return;

        // Reads back the nested dictionary that CreateAnswerObject built. Any other shape makes
        // the cast yield null and the method return.
        var answerUser = answer["answer"] as Dictionary<string, object?>;
        var copleSelectedOption = userActivity.Answer?.CoupleSelectedOption;
        var userSelectedOption = string.Empty;

        if ( answerUser == null ) return;

        // Dictionary keys are unique, so this loop sets the value at most once. userSelectedOption
        // becomes null when the stored id is null.
        foreach ( var key in answerUser.Keys.Where( key => key == "selected_option" ) )
        {
            userSelectedOption = answerUser[key]?.ToString();
        }

        var animation = "activity_success.json";
        var message = Translate.Text( "CorrectDescriptionMatch" );

        // Both sides are compared as strings. Couple option 5 and user "5" give a match and the
        // success animation. A null couple option formats as "", which never equals a null user
        // option, so that case counts as a miss.
        if ( $"{copleSelectedOption}" == userSelectedOption )
        {
            // On a match only the individual topic uses the "Other" message; the other match
            // topics keep the default.
            if ( control == TopicEnum.ActivitySelectAndMatchIndividual )
            {
                message = Translate.Text( "CorrectDescriptionMatchOther" );
            }
        }
        else
        {
            animation = "activity_denied.json";
            message = Translate.Text( control == TopicEnum.ActivitySelectAndMatchIndividual ? "IncorrectDescriptionMatchOther" : "IncorrectDescriptionMatch" );
        }

        // Popup failures are tracked, logged and shown as a generic alert. They do not propagate,
        // so SendActivityAction still continues with the dating step and GoBack.
        try
        {
            await PopupService.Show( new InformationPopup( new PopupParameters { Title = message, Animation = animation } ) );
        }
        catch ( Exception e )
        {
            Crashes.TrackError( e );
            LocalEnv.Instance.Log.Error( $"Error in CheckOptionMatchIndividual: {e.Message}" );
            await DisplayAlertPopup( "", "" );
        }
    }

    /// <summary>
    /// The FinishDatingActivity.
    /// </summary>
    /// <returns>The <see cref="Task"/>.</returns>
    private async Task FinishDatingActivity()
    {
        // Runs only when the page was opened with the "Dating" parameter.
        if ( !IsDatingActivity ) return;
        var popupParameters = new PopupParameters();

        // The pattern is false when User is null, so a missing user gets the couple wording with
        // no link prompt.
        if ( User is { IsCouple: false } )
        {
            popupParameters.Title = Translate.Text( "GreatJob" );
            popupParameters.Message = Translate.Text( "ContinuePlayingNoCouple" );
            popupParameters.ButtonText = Translate.Text( "LinkPartner" );
        }
        else
        {
            popupParameters.Title = Translate.Text( "Great" );
            popupParameters.ButtonText = Translate.Text( "ContinuePlaying" );
        }

        popupParameters.CenterContent = true;
        // A result that is not a PopupResults, including null, leads straight to going back.
        var response = await PopupService.Show( new InformationPopup( popupParameters ) ) as PopupResults;

        if ( response == null )
        {
            await GoBack(displayError: false);
            return;
        }

        // A positive action from a non-couple user sets LinkCouple, which OnNavigatedFrom turns
        // into the "LinkAction" parameter. A false action skips to the final GoBack.
        if ( response.Action )
        {
            if ( User is { IsCouple: false } )
            {
                LinkCouple = true;
            }

            await GoBack(displayError: false);
        }

        await GoBack(displayError: false);
    }
}
