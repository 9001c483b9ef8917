using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.Firebase;
using velvivan.Models.Activities;
using velvivan.Models.User;
using velvivan.Models.UserActivity;

namespace velvivan.ViewModels.ActivityPremium;

/// <summary>
/// View model for the page where a dare taken on earlier gets its response: the user reports the
/// challenge as completed, or, for a postponed dare, first picks one of its options to take it on.
/// </summary>
public class ResponseDarePageViewModel : ActivityPremiumViewModelBase
{
    #region Variables

    private List<OptionsModel>? _dareOptions;
    private bool _isDisplayRules;
    private bool _isPending;
    private bool _isPostponed;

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

    public bool IsDisplayRules
    {
        get => _isDisplayRules;
        set
        {
            if (_isDisplayRules == value)
            {
                return;
            }

            _isDisplayRules = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The dare was taken on (accepted or postponed) and is not completed yet.
    /// </summary>
    public bool IsPending
    {
        get => _isPending;
        set
        {
            if (_isPending == value)
            {
                return;
            }

            _isPending = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The dare was postponed: neither accepted nor rejected yet.
    /// </summary>
    public bool IsPostponed
    {
        get => _isPostponed;
        set
        {
            if (_isPostponed == value)
            {
                return;
            }

            _isPostponed = value;
            OnPropertyChanged();
        }
    }

    public DelegateCommand<OptionsModel> QuestionSelectedCommand { get; }

    public DelegateCommand SendResponseDareCommand { get; }

    #endregion

    #region Constructor

    public ResponseDarePageViewModel(INavigationService navigationService,
        IEventAggregator eventAggregator, IPopupService popupService,
        IUserSource userSource, IFirebaseAnalyticsService firebaseAnalyticsService,
        IUserActivitySource userActivitySource) : base(navigationService, eventAggregator, popupService, userSource,
        firebaseAnalyticsService, userActivitySource)
    {
        QuestionSelectedCommand = new DelegateCommand<OptionsModel>(async option => await RunSafe(QuestionSelectedAction(option)));
        SendResponseDareCommand = new DelegateCommand(async () => await RunSafe(SendResponseDareAction()));
    }

    #endregion

    #region Overrides

    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        if (parameters.GetNavigationMode() == NavigationMode.New)
        {
            await RunSafe(LoadPage(parameters));
        }
    }

    #endregion

    #region Private Methods

    private async Task LoadPage(INavigationParameters parameters)
    {
        await InitializeUserActivity(parameters);
        DareOptions = UserActivity?.Activity?.Options;
        SetResponseState();
    }

    /// <summary>
    /// Reads the state of the dare from its answer: accepted (true), rejected (false) or postponed
    /// (null), and completed.
    /// </summary>
    private void SetResponseState()
    {
        var answer = UserActivity?.Answer;
        IsPending = answer is { Completed: false } && answer.Accepted != false;
        IsPostponed = IsPending && answer.Accepted == null;
        IsDisplayRules = IsPostponed;
    }

    /// <summary>
    /// Takes the postponed dare on with the chosen option; the page then asks for its completion.
    /// </summary>
    private async Task QuestionSelectedAction(OptionsModel option)
    {
        var userActivity = await SendAndCatchActivityToBack(new Dictionary<string, object>
        {
            {
                "answer", new Dictionary<string, object>
                {
                    { "accepted", true },
                    { "selected_option", option.Id }
                }
            }
        });

        // A failed send has already shown the error; the page stays as it was.
        if (userActivity == null)
        {
            return;
        }

        UserActivity = userActivity;
        SetResponseState();
    }

    private async Task SendResponseDareAction()
    {
        var sent = await SendActivityToBack(new Dictionary<string, object>
        {
            {
                "answer", new Dictionary<string, object>
                {
                    { "completed", true }
                }
            }
        });

        if (!sent)
        {
            return;
        }

        // Set before closing, so OnNavigatedFrom passes the response back.
        IsAnswer = true;
        await CloseAction();
    }

    #endregion
}
