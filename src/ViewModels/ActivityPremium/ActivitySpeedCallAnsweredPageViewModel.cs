/*
 * Shows the result of a finished speed call: it waits for the base class to prepare
 * `UserActivity`, then turns its match percentage into a label and colour. It groups the
 * activity's options by `LinkId` and marks which ones the user picked. If the user's answer, the
 * partner's answer or the activity's options are missing, it only sets `CoupleNotAnswered` and
 * leaves the rest unset. All work happens once, when the page is first navigated to.
 */
using System.Collections.ObjectModel;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Libraries.Extensions;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.Firebase;
using velvivan.Models;
using velvivan.Models.User;
using velvivan.Models.Activities;
using velvivan.Models.UserActivity;


namespace velvivan.ViewModels.ActivityPremium;


public class ActivitySpeedCallAnsweredPageViewModel : ActivityPremiumViewModelBase
{
    private ObservableCollection<GenericModel> _speedCallOptions = new ObservableCollection<GenericModel>();
    /// <summary>
    /// Set to true only when the user's answer, the partner's answer or the activity options are
    /// null, so the view can show a waiting state instead of results.
    /// </summary>
    private bool _coupleNotAnswered;
    /// <summary>
    /// Holds the whole-number percentage text shown to the user; it stays empty when the answer has
    /// no `MatchPercentage`.
    /// </summary>
    private string _matchPercent = string.Empty;
    private SpedCallColorEnum _matchColor;


    public ObservableCollection<GenericModel> SpeedCallOptions
    {
        get => _speedCallOptions;
        set
        {
            if (Equals(_speedCallOptions, value))
            {
                return;
            }

            _speedCallOptions = value;
            OnPropertyChanged(nameof(SpeedCallOptions));
        }
    }

    public bool CoupleNotAnswered
    {
        get => _coupleNotAnswered;
        set
        {
            if (_coupleNotAnswered == value)
            {
                return;
            }

            _coupleNotAnswered = value;
            OnPropertyChanged(nameof(CoupleNotAnswered));
        }
    }
    public string MatchPercent
    {
        get => _matchPercent;
        set
        {
            if (string.Equals(_matchPercent, value, StringComparison.Ordinal))
            {
                return;
            }

            _matchPercent = value;
            OnPropertyChanged(nameof(MatchPercent));
        }
    }

    public SpedCallColorEnum MatchColor
    {
        get => _matchColor;
        set
        {
            if (_matchColor == value)
            {
                return;
            }

            _matchColor = value;
            OnPropertyChanged(nameof(MatchColor));
        }
    }

    public ActivitySpeedCallAnsweredPageViewModel(INavigationService navigationService,
        IEventAggregator eventAggregator,
        IPopupService popupService,
        IUserSource userSource,
        IFirebaseAnalyticsService firebaseAnalyticsService,
        IUserActivitySource userActivitySource) :
        base(navigationService, eventAggregator, popupService, userSource, firebaseAnalyticsService, userActivitySource)
    {
    }

    /// <summary>
    /// Loading runs only for `NavigationMode.New`, so returning to this page from another one keeps
    /// the results already built.
    /// </summary>
    public override async void OnNavigatedTo(INavigationParameters parameters)
    {

        if (parameters.GetNavigationMode() == NavigationMode.New)
        {
            await RunSafe(LoadPage(parameters));
        }
    }


    /// <summary>
    /// `UserActivity` is read only after `InitializeUserActivity` completes, and every check below
    /// depends on that order.
    /// </summary>
    private async Task LoadPage(INavigationParameters parameters)
    {        

        await InitializeUserActivity(parameters);
      
        
        if (UserActivity?.Answer?.SelectedOptions == null ||
            UserActivity?.Answer?.CoupleSelectedOptions == null ||
            UserActivity?.Activity?.Options == null)
        {
            CoupleNotAnswered = true;
            return;
        }

        if (UserActivity.Answer.MatchPercentage != null)
        {
            // The stored value is a fraction; for example, 0.755 times 100 is 75.5, which the int
            // cast truncates to "75%".
            float? matchPercentage = UserActivity.Answer.MatchPercentage * 100;
            MatchPercent = $"{(int)matchPercentage}%";
            
            // The checks run in order and the second one overrides the first: 15 is below 60,
            // giving Orange, and below 20, giving Red. A value of 60 or more leaves `MatchColor`
            // unchanged.
            if(matchPercentage < 60)
            {
                MatchColor = SpedCallColorEnum.Orange;
            }

            if(matchPercentage < 20)
            {
                MatchColor = SpedCallColorEnum.Red;
            }

        }

       
        SpeedCallOptions = FilterOptionByLinkId(UserActivity);
        
        if (SpeedCallOptions == null)
        {
            await GoBack(false, true);
            return;
        }


        // Each option's `Selected` flag is set from the user's own answer. Options without an `Id`
        // keep whatever `Selected` value they already had.
        foreach(var group in SpeedCallOptions)
        {
            if (group.Options != null)
            {
                foreach(var option in group.Options)
                {
                    if (option.Id is { } optionId)
                    {
                        option.Selected = UserActivity.Answer.SelectedOptions.Contains(optionId);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Builds one `GenericModel` per distinct `LinkId`, so options sharing a link form one group.
    /// LINQ `GroupBy` keeps groups in order of each key's first appearance. When the activity or
    /// its options are null, it returns an empty collection.
    /// </summary>
    private static ObservableCollection<GenericModel> FilterOptionByLinkId(UserActivityModel userActivity)
    {
        var optionList = new ObservableCollection<GenericModel>();

        var firstList = userActivity?.Activity?.Options?.GroupBy(x => x.LinkId);

        if (firstList == null)
        {
            return optionList;
        }

        foreach (var list in firstList)
        {
            optionList.Add(new GenericModel()
            {
                Options = list.ToList()
            });
        }


        return optionList;
    }

 }
