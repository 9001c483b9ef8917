/*
 * View model for a page that shows a shared activity between the user and their partner as a short
 * chat, and lets the user send their own answer. On a new navigation, LoadPage reads one of three
 * parameter sets: a whole card, a pair of activity ids from a notification, or a single activity
 * id that may come from the roulette page. LoadUserActivityDetail then fetches the activities and
 * appends the partner's answer on the left and the user's on the right to UserAnswers.
 * SendAnswerCommand checks AnswerText, posts it, refetches the activity and appends the answer.
 * FinishDatingActivity then either returns after a delay or shows a follow-up popup. The flags set
 * along the way decide what OnNavigatedFrom hands back to the previous page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Libraries.Extensions;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.Utils.Contracts;
using velvivan.Libraries.Session;
using velvivan.Models;
using velvivan.Models.Cards;
using velvivan.Models.Dialogs;
using velvivan.Models.UserActivity;
using velvivan.Utils;
using velvivan.Views.Dialogs;

namespace velvivan.ViewModels.Card
{
    public class SharedActivityPageViewModel : ViewModelBase
    {
        private readonly IAppEssentialService _appEssentialService;
        private readonly IUserActivitySource _userActivitySource;
        /// <summary>
        /// Set only by the notification entry path; together with _isFromRoulette it selects the
        /// delayed automatic return after an answer is sent.
        /// </summary>
        private bool _isFromNotification;
        private bool _isFromRoulette;
        /// <summary>
        /// Set only when an uncoupled user confirms the follow-up popup; it makes OnNavigatedFrom
        /// add a "Link" parameter.
        /// </summary>
        private bool _linkCouple;
        /// <summary>
        /// Chat rows shown on the page; rows are only ever appended, which the Id numbering in
        /// AddResponseInList relies on.
        /// </summary>
        private RangeObservableCollection<ChatModel> _userAnswers = new RangeObservableCollection<ChatModel>();
        private CardModel _card;

        private bool IsFromNotification
        {
            get => _isFromNotification;
            set
            {
                if (_isFromNotification == value) return;
                _isFromNotification = value;
                OnPropertyChanged();
            }
        }
        
        private bool IsFromRoulette
        {
            get => _isFromRoulette;
            set
            {
                if (_isFromRoulette == value) return;
                _isFromRoulette = value;
                OnPropertyChanged();
            }
        }
        
        private bool LinkCouple
        {
            get => _linkCouple;
            set
            {
                if (_linkCouple == value) return;
                _linkCouple = value;
                OnPropertyChanged();
            }
        }
        public CardModel Card
        {
            get => _card;
            set
            {
                if (Equals(_card, value)) return;
                _card = value;
                OnPropertyChanged();
            }
        }
        public RangeObservableCollection<ChatModel> UserAnswers
        {
            get => _userAnswers;
            set
            {
                if (Equals(_userAnswers, value)) return;
                _userAnswers = value;
                OnPropertyChanged();
            }
        }
        
        private UserActivityModel _coupleUserActivity;

        public UserActivityModel CoupleUserActivity
        {
            get => _coupleUserActivity;
            set
            {
                if (Equals(_coupleUserActivity, value)) return;
                _coupleUserActivity = value;
                OnPropertyChanged();
            }
        }
        
        private UserActivityModel _userActivity;

        public UserActivityModel UserActivity
        {
            get => _userActivity;
            set
            {
                if (Equals(_userActivity, value)) return;
                _userActivity = value;
                OnPropertyChanged();
            }
        }
        
        private bool _isAnswerActivity;

        public bool IsAnswerActivity
        {
            get => _isAnswerActivity;
            set
            {
                if (_isAnswerActivity == value) return;
                _isAnswerActivity = value;
                OnPropertyChanged();
            }
        }
        
        private string _answerText;

        public string AnswerText
        {
            get => _answerText;
            set
            {
                if (string.Equals(_answerText, value, StringComparison.Ordinal)) return;
                _answerText = value;
                OnPropertyChanged();
            }
        }
        
        private DelegateCommand _sendAnswerCommand;

        public DelegateCommand SendAnswerCommand
        {
            get => _sendAnswerCommand;
            set
            {
                if (Equals(_sendAnswerCommand, value)) return;
                _sendAnswerCommand = value;
                OnPropertyChanged();
            }
        }

        public SharedActivityPageViewModel(
            INavigationService navigationService,
            IEventAggregator eventAggregator,
            IPopupService popupService,
            Models.User.IUserSource userSource,
            IUserActivitySource userActivitySource,
            IAppEssentialService appEssentialService
        ) : base(navigationService, eventAggregator, popupService, userSource)
        {
            _appEssentialService = appEssentialService;
            _userActivitySource = userActivitySource;
            
            // The command has no CanExecute delegate, so it stays enabled; SendAnswerAction does
            // its own null and empty checks.
            SendAnswerCommand = new DelegateCommand(async () => await SendAnswerAction());
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Reapplied on every appearance, so the light status bar style returns after other
            // pages change it.
            AppStyleStatusHelper.Change(EventAggregator, Constants.Enums.AppStyle.Light);
        }
        
        /// <summary>
        /// Declared async void because it overrides a synchronous method; load errors are handled
        /// inside RunSafe.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            var navigationMode = parameters.GetNavigationMode();

            // Loading only on New navigation keeps a back navigation to this page from appending
            // the same answers to UserAnswers a second time.
            if (navigationMode == NavigationMode.New)
            {
                await RunSafe(LoadPage(parameters));
            }
        }
        
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Parameters are added only after an answer was accepted during this visit, so
            // "ResponseSent" is always true when it is present.
            if (IsAnswerActivity)
            {
                parameters.Add("ResponseSent", IsAnswerActivity);
                parameters.Add("Action", "ReloadCardsAndInit");
                
                if (LinkCouple)
                {
                    parameters.Add("Link", "Link");
                }
                
                if (IsFromRoulette)
                {
                    // The first placeholder gets the fixed text "Hot Question" and the second the
                    // partner's first name, which is null when the user or couple info is missing.
                    var message = string.Format(Translate.Text("GoodForYouHaveSent"), "Hot Question", User?.CoupleInfo?.FirstName);
                    parameters.Add("DisplayMessageInApp", message);
                    parameters.Add("DisplayImageInApp", "new_roulette.png");
                }
            }
            
            base.OnNavigatedFrom(parameters);
        }
        
        private async Task LoadPage(INavigationParameters parameters)
        {
            // The keys are tested in this order, so "Object" wins over the id-based keys when
            // several are present.
            if (parameters.ContainsKey("Object"))
            {
                Card = parameters.GetValue<CardModel>("Object");
                // Both activities come from the card, and the detail load below runs with reload
                // false.
                UserActivity = Card.UserActivity;
                CoupleUserActivity = Card.CoupleUserActivity;
                await LoadUserActivityDetail();
            }
            else if (parameters.ContainsKey("ObjectId") && parameters.ContainsKey("CoupleObjectId"))
            {
                IsFromNotification = true;
                // CoupleObjectId becomes the user's own activity and ObjectId the partner's; both
                // hold only an id until LoadUserActivityDetail(true) replaces them.
                UserActivity = new UserActivityModel {Id = parameters.GetValue<int>("CoupleObjectId")};
                CoupleUserActivity = new UserActivityModel {Id = parameters.GetValue<int>("ObjectId")};
                await LoadUserActivityDetail(true);
            }
            else if (parameters.ContainsKey("UserActivityId"))
            {
                // Only the user's own activity is known on this path, so CoupleUserActivity stays
                // null and only the right-hand answer can appear.
                IsFromRoulette = parameters.ContainsKey("RoulettePage");

                // Only this branch catches and logs its own failures, so a failed load leaves the
                // page open with an empty chat.
                try
                {
                    UserActivity = new UserActivityModel {Id = parameters.GetValue<int>("UserActivityId")};
                    await LoadUserActivityDetail(true);
                }
                catch (Exception ex)
                {
                    LocalEnv.Instance.Log.Error($"Load activity: {ex}");
                }
            }
            else
            {
                // With no recognised key, the error is reported to App Center and the page returns
                // to the home page without animation.
                Crashes.TrackError(new Exception("No parameters found in SharedActivityPageViewModel"));
                await GoBack(showAnimation: false, navigateToHomePage: true);
            }
        }
        
        private async Task LoadUserActivityDetail(bool reload = false)
        {
            // Without a signed-in user nothing is fetched and the chat stays empty.
            if (User == null) return;
            
            if (CoupleUserActivity != null)
            {
                CoupleUserActivity = await _userActivitySource.Get(CoupleUserActivity.Id, reload);
                
                // When the partner's answer is of type "AnswerCompleteShared" and names a non-zero
                // activity, that activity replaces UserActivity. For example, a value of 42 makes
                // UserActivity {Id = 42}, which the block below then fetches with the same reload
                // flag.
                if (CoupleUserActivity.Answer is { ResourceType: "AnswerCompleteShared", CoupleUserActivity: not 0 })
                {
                    UserActivity = new UserActivityModel { Id = CoupleUserActivity.Answer.CoupleUserActivity };
                }
                
                // The partner's row is added before the user's, so it gets Id 1 when both exist.
                AddResponseInList(CoupleUserActivity.Answer?.Response, User.CoupleImage, User.CoupleName, Constants.Enums.ChatDirectionEnum.Left);
            }
            
            if (UserActivity != null)
            {
                UserActivity = await _userActivitySource.Get(UserActivity.Id, reload);
                AddResponseInList(UserActivity.Answer?.Response, User.UserAvatar, User.FirstName, Constants.Enums.ChatDirectionEnum.Right);
            }
        }
        
        private void AddResponseInList(string answer, string avatar, string userName, Constants.Enums.ChatDirectionEnum chatDirection)
        {
            // Activities with no answer add no row; an empty string is still added.
            if (answer == null) return;
            
            // The Id is the 1-based position of the row: the first answer gets 1 and the second
            // gets 2.
            var userAnswer = new ChatModel
            {
                Id = UserAnswers.Count + 1,
                Value = answer,
                Avatar = avatar,
                UserName = userName,
                ChatDirection = chatDirection
            };

            UserAnswers.Add(userAnswer);
        }
        
        private async Task SendAnswerAction()
        {
            if (UserActivity == null) return;
            
            // The keyboard is hidden even when the answer is then rejected.
            _appEssentialService.HideKeyboard();

            // Whitespace-only text is rejected with an information popup and nothing is sent.
            if (string.IsNullOrWhiteSpace(AnswerText))
            {
                await PopupService.Show(new InformationPopup(new PopupParameters { Title = Translate.Text("Information"), Message = Translate.Text("CannotSendActivity"), CenterContent = true }));
                return;
            }
            
            var answerObject = CreateAnswerObject();
            
            await RunSafe(SendActivityToBack(UserActivity, answerObject), true);
            // IsAnswerActivity becomes true only after a successful Update. With no connection or
            // a failed update it keeps its value, and the page stays where it is.
            if (!IsAnswerActivity) return;

            await FinishDatingActivity();
        }

        private Dictionary<string, object> CreateAnswerObject()
        {
            // The body is shaped as {"answer": {"response": AnswerText}}.
            var answerObject = new Dictionary<string, object>
            {
                {
                    "answer",
                    new Dictionary<string, object>
                    {
                        { "response", AnswerText }
                    }
                }
            };

            return answerObject;
        }

        private async Task SendActivityToBack(UserActivityModel userActivity, Dictionary<string, object> answer)
        {
            // When offline, this returns without an alert, and IsAnswerActivity does not change.
            if (!IsConnectionInternet()) return;
            if (await _userActivitySource.Update(userActivity.Id, answer))
            {
                IsAnswerActivity = true;
                // The activity is refetched after the update, but the new chat row below uses the
                // locally typed AnswerText.
                UserActivity = await _userActivitySource.Get(userActivity.Id);
                AddResponseInList(AnswerText, User?.UserAvatar, User?.FirstName, Constants.Enums.ChatDirectionEnum.Right);
            }
            else
            {
                // The failure alert is shown with an empty title and an empty message.
                await DisplayAlertPopup("", "");
            }
        }
        
        private async Task FinishDatingActivity()
        {
            // Pages opened from roulette or a notification wait 5000 ms so the new answer stays
            // visible, then return. navigateToHomePage is false here, because this method runs
            // only after IsAnswerActivity became true.
            if (IsFromRoulette || IsFromNotification)
            {
                await Task.Delay(5_000);
                await GoBack(displayError: false, showAnimation: false, navigateToHomePage: !IsAnswerActivity);
            }
            else
            {
                var parameters = new PopupParameters();
                
                // Users without a partner get a different message and a "LinkPartner" button text.
                if (User is { IsCouple: false })
                {
                    parameters.Title = Translate.Text("GreatJob");
                    parameters.Message = Translate.Text("ContinuePlayingNoCouple");
                    parameters.ButtonText = Translate.Text("LinkPartner");
                }
                else
                {
                    parameters.Title = Translate.Text("Great");
                    parameters.Message = Translate.Text("ContinuePlaying");
                }
                parameters.CenterContent = true;

                // A popup result of any other type ends here and leaves the user on this page.
                if (await PopupService.Show(new InformationPopup(parameters)) is not PopupResults results) return;
                
                if (results.Action)
                {
                    // Setting LinkCouple before GoBack matters, because OnNavigatedFrom reads it
                    // while the back navigation builds its parameters.
                    if (User is { IsCouple: false })
                    {
                        LinkCouple = true;
                    }

                    await GoBack(displayError: false, showAnimation: false);
                }
            }
        }
    }
}
