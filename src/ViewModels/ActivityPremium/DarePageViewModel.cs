/*
 * Shows a dare and sends the user's accept, postpone or reject choice. The activity comes either
 * from a fetch by "ObjectId" or ready-made from the "UserActivity" and "ActivityPremium"
 * parameters that the truth-or-dare page passes. Its question is shown with the partner's first
 * name. Picking one of three fixed options builds an answer dictionary for SendActivityToBack. On
 * success the page sets IsAnswer and closes, and OnNavigatedFrom returns "ResponseSent", the
 * chosen message and an image, which the truth-or-dare page reads in ReloadPage.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.Firebase;
using velvivan.Models.Activities;
using velvivan.Models.ActivitiesTopic;
using velvivan.Models.User;
using velvivan.Models.UserActivity;
using velvivan.Utils;

namespace velvivan.ViewModels.ActivityPremium;

public class DarePageViewModel : ActivityPremiumViewModelBase
{
    #region Constructor

    /// <summary>
    /// Used only to fetch the activity when the page is opened by "ObjectId".
    /// </summary>
    private readonly IUserActivitySource _userActivitySource;

    #endregion

    #region Variables

    /// <summary>
    /// Set only when opened from the truth-or-dare page; used for the page title.
    /// </summary>
    private ActivityTopicPremium? _activityTopicPremium;

    /// <summary>
    /// Translated text for the chosen option, returned to the previous page as
    /// "DisplayMessageInApp".
    /// </summary>
    private string? _textToSend;

    /// <summary>
    /// Built once in the constructor, so the option texts use the language active at that time.
    /// </summary>
    private List<OptionsModel>? _dareOptions;
    private bool _isRejected;
    private string? _textQuestion;

    private string? _titlePage;

    private DelegateCommand<OptionsModel>? _sendDareCommand;

    #endregion

    #region private propierty

    private ActivityTopicPremium? ActivityTopicPremium
    {
        get => _activityTopicPremium;
        set
        {
            if (Equals(_activityTopicPremium, value))
            {
                return;
            }

            _activityTopicPremium = value;
            OnPropertyChanged();
        }
    }
    
    private string? TextToSend
    {
        get => _textToSend;
        set
        {
            if (string.Equals(_textToSend, value, StringComparison.Ordinal))
            {
                return;
            }

            _textToSend = value;

            OnPropertyChanged();
        }
    }

    #endregion

    #region Public properties

    public List<OptionsModel>? DareOptions
    {
        get => _dareOptions;
        set
        {
            if (Equals(_dareOptions, value))
            {
                return;
            }

            _dareOptions = value;
            OnPropertyChanged();
        }
    }
    
    public bool IsRejected
    {
        get => _isRejected;
        set
        {
            if (_isRejected == value)
            {
                return;
            }

            _isRejected = value;
            OnPropertyChanged();
        }
    }

    public string? TextQuestion
    {
        get => _textQuestion;
        set
        {
            if (string.Equals(_textQuestion, value, StringComparison.Ordinal))
            {
                return;
            }

            _textQuestion = value;

            OnPropertyChanged();
        }
    }

    public string? TitlePage
    {
        get => _titlePage;
        set
        {
            if (string.Equals(_titlePage, value, StringComparison.Ordinal))
            {
                return;
            }

            _titlePage = value;

            OnPropertyChanged();
        }
    }

    public DelegateCommand<OptionsModel>? SendDareCommand
    {
        get => _sendDareCommand;
        set
        {
            if (Equals(_sendDareCommand, value))
            {
                return;
            }

            _sendDareCommand = value;
            OnPropertyChanged();
        }
    }

    #endregion

    #region Constructor

    public DarePageViewModel(INavigationService navigationService,
        IEventAggregator eventAggregator, IPopupService popupService,
        IUserSource userSource, IFirebaseAnalyticsService firebaseAnalyticsService,
        IUserActivitySource userActivitySource) : base(navigationService, eventAggregator, popupService, userSource,
        firebaseAnalyticsService, userActivitySource)
    {
        _userActivitySource = userActivitySource;
        // Options are created before any navigation, so they are ready before LoadPage runs.
        DareOptions = GetDareOptions();
        SendDareCommand = new DelegateCommand<OptionsModel>(async (option) => { await SendDareAction(option); });
    }

    #endregion

    #region Overrides

    public override void OnNavigatedFrom(INavigationParameters parameters)
    {
        if (IsAnswer)
        {
            // These keys are added only after a successful send, so leaving without answering
            // passes nothing back.
            parameters.Add("ResponseSent", IsAnswer);
            parameters.Add("DisplayMessageInApp", TextToSend);
            parameters.Add("DisplayImageInApp", "new_roulette.png");
        }

        base.OnNavigatedFrom(parameters);
    }

    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        switch (parameters.GetNavigationMode())
        {
            case NavigationMode.New:
                await RunSafe(LoadPage(parameters));
                break;
        }
    }

    #endregion

    #region Private Methods

    private async Task LoadPage(INavigationParameters parameters)
    {
        if (User == null)
        {
            // Without a user there is nothing to load for, so the page leaves straight away.
            await GoBack(false, true);
            return;
        }

        if (parameters.ContainsKey("ObjectId"))
        {
            var userActivityId = parameters.GetValue<int>("ObjectId");
            UserActivity = await _userActivitySource.Get(userActivityId, User);
            // A missing topic name gives an empty title rather than null.
            TitlePage = UserActivity?.Activity?.Topic?.Name ?? string.Empty;
        }

        // If both sets of keys are present, this block runs second and overrides the fetched
        // UserActivity and the title.
        if (parameters.ContainsKey("UserActivity") && parameters.ContainsKey("ActivityPremium"))
        {
            UserActivity = parameters.GetValue<UserActivityModel>("UserActivity");
            ActivityTopicPremium = parameters.GetValue<ActivityTopicPremium>("ActivityPremium");
            TitlePage = ActivityTopicPremium?.Topic?.Name;
        }

        // With no question there is nothing to format, so TextQuestion keeps its earlier value.
        if (UserActivity?.Activity?.Question == null)
        {
            return;    
        }

        // The question is a format string; a placeholder such as {0} is replaced by the partner's
        // first name.
        TextQuestion = string.Format(UserActivity.Activity.Question, User?.CoupleInfo?.FirstName);
    }

    private async Task SendDareAction(OptionsModel optionSelected)
    {
        var parameters = new Dictionary<string, object>();

        // The cases match the ids in GetDareOptions; any other id adds no "answer" and keeps the
        // previous TextToSend.
        switch (optionSelected.Id)
        {
            //accept
            case 1:
                // Accept and reject both use the "accepted" flag, true or false, while postpone
                // sends only "postponed".
                parameters.Add("answer", new Dictionary<string, object>()
                {
                    { "accepted", true }
                });
                TextToSend = Translate.Text("DareAcceptDescription");
                break;
            //postpone
            case 2:
                parameters.Add("answer", new Dictionary<string, object>()
                {
                    {
                        "postponed", true
                    }
                });
                TextToSend = Translate.Text("DarePostponeDescription");
                break;
            //reject
            case 3:
                parameters.Add("answer", new Dictionary<string, object>()
                {
                    { "accepted", false }
                });
                TextToSend = Translate.Text("DareRejectDescription");
                break;
        }

        if (await SendActivityToBack(parameters))
        {
            // IsAnswer must be set before CloseAction so that OnNavigatedFrom adds the result
            // parameters on the way out.
            IsAnswer = true;
            IsRejected = false;
            await CloseAction();
        }
        else
        {
            // On failure the page stays open and IsAnswer is left unchanged, so the user can
            // choose again.
            await DisplayAlertPopup(string.Empty, string.Empty); 
        }
    }

    /// <summary>
    /// Each Id must stay in step with the cases in SendDareAction; OptionDetail holds a hex colour
    /// and Image an image file name for each option.
    /// </summary>
    private List<OptionsModel> GetDareOptions()
    {
        return
        [
            new OptionsModel()
            {
                Id = 1,
                OptionText = Translate.Text("AcceptDare"),
                OptionDetail = "#D6FFE9",
                Image = "dare_accept.png"
            },
            new OptionsModel()
            {
                Id = 2,
                OptionText = Translate.Text("PostponeDare"),
                OptionDetail = "#FFE9A1",
                Image = "dare_postpone.png"
            },
            new OptionsModel()
            {
                Id = 3,
                OptionText = Translate.Text("RejectDare"),
                OptionDetail = "#FFC9C9",
                Image = "dare_reject.png"
            }
        ];
    }
    #endregion
}
