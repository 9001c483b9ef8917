/*
 * Serves as a shared base for premium activity pages. It loads a user activity from navigation
 * parameters, sends the user's answers to the activity source, and on leaving logs an analytics
 * event and passes results back. InitializeUserActivity starts a session timer and resolves the
 * activity, either from an object passed in or by fetching it with an id read from one of several
 * keys, then sets Title from the activity's topic name. SendActivityToBack and
 * SendAndCatchActivityToBack update the activity, and the second one also reads it back.
 * OnNavigatedFrom stops the timer, logs the name, answer state and elapsed time, and adds
 * ResponseSent, an optional link and, for answered activities opened from the roulette, a message
 * and an image.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.Firebase;
using velvivan.Libraries.Session;
using velvivan.Models.Notification;
using velvivan.Models.User;
using velvivan.Models.UserActivity;
using velvivan.Utils;

namespace velvivan.ViewModels.ActivityPremium
{
    public class ActivityPremiumViewModelBase : ViewModelBase
    {
        private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;
        /// <summary>
        /// Used both to fetch an activity by id and to update it with answers.
        /// </summary>
        private readonly IUserActivitySource _userActivitySource;

        #region -- Public Properties --
        
        /// <summary>
        /// Set only when the activity id comes from a "Notification" parameter, whose InstanceId
        /// serves as that id.
        /// </summary>
        public NotificationModel ActivityPremiumNotification
        {
            get => _notification;
            set
            {
                if (Equals(_notification, value))
                    return;
                _notification = value;
                OnPropertyChanged(nameof(ActivityPremiumNotification));
            }
        }

        public UserActivityModel UserActivity
        {
            get => _userActivity;
            set
            {
                if (Equals(_userActivity, value))
                    return;
                _userActivity = value;
                OnPropertyChanged(nameof(UserActivity));
            }
        }

        public bool EnableButton
        {
            get => _enableButton;
            set
            {
                if(_enableButton == value)
                    return;

                _enableButton = value;
                OnPropertyChanged(nameof(EnableButton));
            }
        }
        
        /// <summary>
        /// Together with a non-empty Action, decides whether "LinkAction" is passed back on
        /// leaving.
        /// </summary>
        public bool IsAction
        {
            get => _isAction;
            set
            {
                if (_isAction == value)
                    return;
                _isAction = value;
                OnPropertyChanged(nameof(IsAction));
            }
        }

        /// <summary>
        /// Read from the nullable "RoulettePage" parameter, so a missing or null value gives false.
        /// </summary>
        public bool IsFromRoulette
        {
            get => _isFromRoulette;
            set
            {
                if (_isFromRoulette == value)
                    return;
                _isFromRoulette = value;
                OnPropertyChanged(nameof(IsFromRoulette));
            }
        }

        /// <summary>
        /// Returned to the previous page as "LinkAction" only when IsAction is true.
        /// </summary>
        public string Action
        {
            get => _actionUrl;
            set
            {
                if (string.Equals(_actionUrl, value, StringComparison.Ordinal))
                    return;
                _actionUrl = value;
                OnPropertyChanged(nameof(Action));
            }
        }
        
        /// <summary>
        /// Null while no activity is loaded, in which case the analytics event logs an empty name.
        /// </summary>
        public string Title 
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
        
        public  DelegateCommand CloseCommand 
        {
            get => _close;
            set
            {
                if(Equals(_close, value))
                    return;
                _close = value;
                OnPropertyChanged(nameof(CloseCommand));
            }
        }

        /// <summary>
        /// Runs from InitializeUserActivity until OnNavigatedFrom; its Elapsed is logged with
        /// TimeSpan formatting, for example 65 seconds as 00:01:05 followed by a fraction.
        /// </summary>
        readonly Stopwatch _sessionTime = new ();
        #endregion

        #region -- Private fields --

        private NotificationModel _notification;
        private UserActivityModel _userActivity;
        private bool _enableButton;
        private bool _isAction;
        private bool _isFromRoulette;
        private string _actionUrl;
        private string _title;
        private DelegateCommand _close;

        #endregion
        
        #region -- Constructor --

        public ActivityPremiumViewModelBase(
            INavigationService navigationService, 
            IEventAggregator eventAggregator, 
            IPopupService popupService,
            IUserSource userSource,
            IFirebaseAnalyticsService firebaseAnalyticsService,
            IUserActivitySource userActivitySource) : base(navigationService, eventAggregator, popupService, userSource)
        {
            _firebaseAnalyticsService = firebaseAnalyticsService;
            _userActivitySource = userActivitySource;
            CloseCommand = new DelegateCommand(async () => await CloseAction());
        }

        #endregion

        public override void OnAppearing()
        {
            base.OnAppearing();
            AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Stopped before logging so the reported time ends when the page is left.
            _sessionTime.Stop();
            // The response value is the bool text of IsAnswer, "True" or "False".
            _firebaseAnalyticsService.LogEvent("activity_premium",
                new Dictionary<string, string> 
                {
                    { "name", Title ?? string.Empty },
                    {"response", $"{IsAnswer}"},
                    { "session_time", _sessionTime.Elapsed.ToString() },
                });
            
            // The topic name and the partner's first name can both come out null through the
            // null-conditional chains, and string.Format renders null arguments as empty text.
            var displayMessage =
                string.Format(Translate.Text("GoodForYouHaveSent"),UserActivity?.Activity?.Topic?.Name, User?.CoupleInfo?.FirstName);
            
            // Added on every departure, so the previous page can always tell whether an answer was
            // sent.
            parameters.Add("ResponseSent", IsAnswer);
            
            if (IsAction && !string.IsNullOrEmpty(Action))
            {
                parameters.Add("LinkAction", Action);
            }
                  
            // The message and image are added only for pages opened from the roulette where an
            // answer was given; every other case stops after ResponseSent and the optional link.
            if (!IsFromRoulette)
                return;

            if (!IsAnswer)
                return;
            
            parameters.Add("DisplayMessageInApp", displayMessage);
            parameters.Add("DisplayImageInApp", "new_roulette.png");
        }

        #region -- Load page --

        internal async Task InitializeUserActivity(INavigationParameters parameters)
        {
            // Started here, so session time is measured only on pages that call this method.
            _sessionTime.Start();
            IsFromRoulette = parameters.GetValue<bool?>("RoulettePage").GetValueOrDefault();
            
            // A directly passed activity is used as it is and is not fetched again.
            if (parameters.ContainsKey("Activity"))
            {
                UserActivity = NavigationUtil.GetValueNavigation<UserActivityModel>("Activity", parameters);
            }
            else
            {
                //Validation in the case of loading from notification, in that case, receive the object Id, 
                //that is the id of the user's activity
                int objectId = 0;
                
                // Keys are checked in a fixed order and the first one present wins; with both
                // "ObjectId" and "Notification" present, ObjectId is used and the notification is
                // not stored.
                if (parameters.ContainsKey("UserActivityId"))
                    objectId = parameters.GetValue<int>("UserActivityId");
                else if (parameters.ContainsKey("ObjectId"))
                    objectId = parameters.GetValue<int>("ObjectId");
                else if (parameters.ContainsKey("Notification"))
                {
                    ActivityPremiumNotification = NavigationUtil.GetValueNavigation<NotificationModel>("Notification", parameters);
                    objectId = ActivityPremiumNotification?.InstanceId ?? 0;
                }
                else if (parameters.ContainsKey("UserActivity"))
                    objectId = NavigationUtil.GetValueNavigation<UserActivityModel>("UserActivity", parameters)?.Id ?? 0;
                else
                {
                    //This validation is from the roulette dialog for ActivityPremiumPage
                    var activityPremiumForTopic = NavigationUtil.GetValueNavigation<velvivan.Models.ActivitiesTopic.ActivityTopicPremium>("ObjectForDialog", parameters);
                    // Used when no other key matched; a missing object or a null id leaves the id
                    // at 0.
                    objectId = activityPremiumForTopic?.UserActivityId ?? 0;
                }
                
                // An id of 0 means no source gave a usable id; after the alert the method returns,
                // leaving UserActivity and Title unchanged.
                if (objectId is 0)
                {
                    await DisplayAlertPopup(string.Empty, Translate.Text("NoInternetConnection"));
                    return;
                }
                
                try
                {
                    // A failed fetch is logged and shown as an alert, then execution continues so
                    // Title is still taken from whatever UserActivity already held.
                    UserActivity = await _userActivitySource.Get(objectId, true);
                }
                catch (Exception e)
                {
                    LocalEnv.Instance.Log.Error($"Load activity: {e}");
                    await DisplayAlertPopup(string.Empty, string.Empty);
                }
            }

            // Reached after both the direct and the fetched path, including after a failed fetch.
            Title = UserActivity?.Activity?.Topic?.Name;
        }

        #endregion

        #region -- Action functions --
        
        internal async Task CloseAction()
        {
            await GoBack(false, false);
        }
        
        /// <summary>
        /// Returns false without contacting the source when no activity id is available; on an
        /// update error it shows an alert, logs the id, and returns false.
        /// </summary>
        internal async Task<bool> SendActivityToBack(Dictionary<string, object> answer)
        {
            if (UserActivity?.Id == null)
                return false;
            
            try
            {
                
                await _userActivitySource.Update(UserActivity.Id, answer);
                return true;
            }
            catch (Exception ex)
            {
                await DisplayAlertPopup(string.Empty, string.Empty);
                LocalEnv.Instance.Log.Error($"Send Activity id: '{UserActivity.Id}', Exception: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Uses the same guard and error handling, but after the update it fetches the activity
        /// again and returns that result, or null on any failure; UserActivity itself is not
        /// replaced.
        /// </summary>
        internal async Task<UserActivityModel> SendAndCatchActivityToBack(Dictionary<string, object> answer)
        {
            if (UserActivity?.Id == null)
                return null;
            
            try
            {
                // Copied to a local so the update and the following fetch use the same id even if
                // UserActivity changes during the awaits.
                var id = UserActivity.Id;
                await _userActivitySource.Update(id, answer);
                return await _userActivitySource.Get(id, false);
            }
            catch (Exception ex)
            {
                await DisplayAlertPopup(string.Empty, string.Empty);
                LocalEnv.Instance.Log.Error($"Send Activity id: '{UserActivity.Id}', Exception: {ex}");
                return null;
            }
        }

        #endregion
    }
}
