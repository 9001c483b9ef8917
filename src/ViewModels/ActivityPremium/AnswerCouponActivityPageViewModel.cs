/*
 * Shows the result of a coupon activity that the partner has answered. A new navigation with
 * "ObjectId" loads that user activity for the current user. The answer's selected ids are then
 * matched against the activity's options and option resources. The header is filled in only when
 * the options, the option resources and the answer are all present.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models.Activities;
using velvivan.Models.User;
using velvivan.Models.UserActivity;
using velvivan.Utils;

namespace velvivan.ViewModels.ActivityPremium;

public class AnswerCouponActivityPageViewModel : ViewModelBase
{
    #region Constructor

    /// <summary>
    /// Used only by LoadPage to fetch the user activity by id.
    /// </summary>
    private readonly IUserActivitySource _userActivitySource;

    #endregion

    #region Public properties

    public string? HeaderText
    {
        get => _headerText;
        set
        {
            if (string.Equals(_headerText, value, StringComparison.Ordinal))
            {
                return;
            }

            _headerText = value;
            OnPropertyChanged();
        }
    }

    public OptionsModel? OptionSelected
    {
        get => _optionSelected;
        set
        {
            if (Equals(_optionSelected, value))
            {
                return;
            }

            _optionSelected = value;
            OnPropertyChanged();
        }
    }

    public OptionsResource? OptionResourceSelected
    {
        get => _optionResourceSelected;
        set
        {
            if (Equals(_optionResourceSelected, value))
            {
                return;
            }

            _optionResourceSelected = value;
            OnPropertyChanged();
        }
    }

    public UserActivityModel? UserActivity
    {
        get => _userActivity;
        set
        {
            if (Equals(_userActivity, value))
            {
                return;
            }

            _userActivity = value;
            OnPropertyChanged();
        }
    }

    #endregion

    #region Variables

    private string? _headerText;

    private OptionsModel? _optionSelected;

    private OptionsResource? _optionResourceSelected;

    private UserActivityModel? _userActivity;

    #endregion

    #region Constructor

    public AnswerCouponActivityPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator,
        IPopupService popupService, IUserSource userSource, IUserActivitySource userActivitySource) : base(
        navigationService, eventAggregator, popupService, userSource)
    {
        _userActivitySource = userActivitySource;
    }

    #endregion

    #region Overrides

    public override void OnAppearing()
    {
        base.OnAppearing();
        // The light app style is applied again each time the page appears.
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
    }

    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        switch (parameters.GetNavigationMode())
        {
            case NavigationMode.New:
                // Only a new navigation loads data; coming back to the page keeps what was shown.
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
            // A missing user is logged as an error before leaving, because the activity lookup
            // needs it.
            Crashes.TrackError(new Exception("User is null in AnswerCouponActivityPageViewModel"));
            await GoBack(false, true);
            return;
        }

        // Without "ObjectId", UserActivity keeps its earlier value, which is null on the first
        // load, so the method stops below.
        if (parameters.ContainsKey("ObjectId"))
        {
            var userActivityId = parameters.GetValue<int>("ObjectId");
            UserActivity = await _userActivitySource.Get(userActivityId, User);
        }

        if (UserActivity == null)
        {
            return;
        }

        var options = UserActivity.Activity?.Options;

        var optionsResource = UserActivity.Activity?.OptionsResource;

        var answer = UserActivity.Answer;

        // If any one of the three is missing, the header and selections stay unset.
        if (options == null || optionsResource == null || answer == null)
        {
            return;
        }

        // The partner's first name fills the translated template; a null name gives an empty
        // placeholder.
        HeaderText = string.Format(Translate.Text("CoupleIsInLuck"), User?.CoupleInfo?.FirstName);

        SetOptionSelected(options, optionsResource, answer);
    }

    /// <summary>
    /// LoadPage has already checked every argument for null, despite the nullable types.
    /// </summary>
    private void SetOptionSelected(List<OptionsModel>? options, List<OptionsResource>? optionsResource,
        AnswerModel? answer)
    {
        // Find returns the first match or null, so a SelectedOption with no option of the same Id
        // leaves OptionSelected null.
        OptionSelected = options.Find(x => x.Id == answer.SelectedOption);

        OptionResourceSelected = optionsResource.Find(x => x.Id == answer.SelectedOptionResource);
    }

    #endregion
}
