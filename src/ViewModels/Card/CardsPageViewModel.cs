/*
 * Drives a swipeable card feed: it fetches cards from the card source, filters them by known
 * resource type and by the user's language, couple and premium state, and exposes them for binding
 * with a current card, a loading flag and a countdown text. Cards load on first navigation, on a
 * ReloadCardEvent, and on back navigation according to an "Action" parameter. A reload can keep
 * the user's place by moving to the card after the previous current one. When a current map card
 * has reached its activity limit, a 24-hour countdown from its last activity blocks activities,
 * updates RemainingTime on each tick and reloads cards when it completes. Commands report swipes
 * to the event source and open pages such as card detail, post, video, map activities or the
 * dating flow. SelectJourney sets a flag that OnNavigatedFrom hands back to the previous page as a
 * GoToJourney action.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Events;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models.Cards;
using velvivan.Models.Categories;
using velvivan.Models.Events;
using velvivan.Models.Notification;
using velvivan.Models.User;
using velvivan.Utils;
using velvivan.ViewModels.Home.Journey;
using velvivan.ViewModels.Home.Main;

namespace velvivan.ViewModels.Card
{
    public class CardsPageViewModel : Home.MainBaseViewModel
    {
        private readonly ICardSources _cardSources;
        private readonly IEventSources _eventSources;
        private readonly IJourneySource _journeySource;
        private readonly IMainPageSource _mainPageSource;
        private readonly INotificationSource _notificationSource;

        /// <summary>
        /// Shown as-is until the countdown's first tick replaces it with the translated prefix and
        /// the remaining time.
        /// </summary>
        private string _remainingTime = "24h:00m:00s";

        /// <summary>
        /// One countdown serves the whole page; each blocked map card found during a load restarts
        /// it, so the last such card sets the end date.
        /// </summary>
        private readonly Countdown _countdown;

        public CardsPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator,
            IPopupService popupService, IUserSource userSource, ICardSources cardSources,
            IEventSources eventSources, IJourneySource journeySource, IMainPageSource mainPageSource,
            INotificationSource notificationSource)
            : base(navigationService, eventAggregator, popupService, userSource)
        {
            _cardSources = cardSources;
            _eventSources = eventSources;
            _journeySource = journeySource;
            _mainPageSource = mainPageSource;
            _notificationSource = notificationSource;
            _countdown = new Countdown();

            CardSwipedCommand = new DelegateCommand(CardSwipedAction);
            CompromiseCommand = new DelegateCommand<string>(async x => await CompromiseAction(x));
            CurrentMapCardCommand = new DelegateCommand<CardModel>(async card => await CurrentMapCardAction(card));

            // Unlike the other navigation commands, the daily card navigation runs through
            // RunSafe.
            DailyCommand = new DelegateCommand(async () => await RunSafe(NavigateTo("DailyCardPage")));
            DatingCommand = new DelegateCommand<CardModel>(async card => await DatingAction(card));
            GoToBalanceRelationshipCommand = new DelegateCommand(async () => await GoToBalanceRelationshipAction());
            MakeProCommand = new DelegateCommand(async () => await MakeProAction());
            ReadCardDetailCommand = new DelegateCommand(async () => await ReadCardDetailAction());
            SelectJourneyCommand = new DelegateCommand(async () => await SelectJourneyAction());
            // The category argument is ignored; a category tap behaves exactly like
            // SelectJourneyCommand.
            GoToCategoryCommand = new DelegateCommand<CategoryModel>(async _ => await SelectJourneyAction());
            SelectPostCommand = new DelegateCommand(async () => await SelectPostAction());
            InitiationCommand = new DelegateCommand<CardModel>(async card => await InitiationAction(card));

            // Reload CardsEvents
            EventAggregator
                .GetEvent<ReloadCardEvent>()
                .Subscribe(async () =>
                {
                    // Cards are filtered against User in ClearCards, so a locally stored user is
                    // loaded first if none is set yet.
                    if (User == null)
                    {
                        User = GetUserLocal();
                    }

                    // reload: true clears the card source cache before fetching, and the balance
                    // relationship is reloaded with the same flag.
                    await LoadPage(true);
                });
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Asks for the dark app style every time the page becomes visible.
            AppStyleStatusHelper.Change(EventAggregator, AppStyle.Dark);
        }

        // When Back from web or other Page
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Other navigation modes do nothing here, so cards stay as they were.
            switch (parameters.GetNavigationMode())
            {
                case NavigationMode.Back:
                    await ReloadPage(parameters);

                    // The partner link page opens only after ReloadPage has handled any "Action"
                    // parameter.
                    if (parameters.ContainsKey("LinkAction"))
                    {
                        await RunSafe(LinkPartnerAction());
                    }

                    break;
                case NavigationMode.New:
                    await RunSafe(LoadPage());
                    break;
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // The flag is set by SelectJourneyAction; adding "GoToJourney" lets the page being
            // returned to know it should open the journey.
            if (IsNavigateToJourney)
            {
                parameters.Add("Action", "GoToJourney");
            }

            base.OnNavigatedFrom(parameters);
        }

        private async Task LoadPage(bool reload = false)
        {
            // Cards and the balance relationship load concurrently; the method finishes when both
            // finish.
            await Task.WhenAll(LoadCards(reload: reload), LoadBalanceRelationship(_journeySource, reload));
        }

        private async Task ReloadPage(INavigationParameters parameters)
        {
            // Any snackbar requested through the parameters is shown first, even when no "Action"
            // follows.
            _mainPageSource.DisplaySnackbarByNavigationsParameters(this, parameters);

            if (!parameters.ContainsKey("Action"))
            {
                return;
            }

            switch (parameters.GetValue<string>("Action"))
            {
                // Uses the cached cards and keeps the user's place, moving to the card after the
                // previous current one.
                case "ReloadCards":
                    await LoadCards(reload: false);
                    break;
                // setCurrentCard: false empties the old list and leaves CurrentCard untouched, so
                // the feed is not advanced.
                case "ReloadCardsAndInit":
                    await LoadCards(setCurrentCard: false);
                    break;
                case "ResetCards":
                    // Queued on the main thread, so ReloadPage returns before the reset finishes.
                    // The cache is cleared and the list emptied before refetching, so the current
                    // position is 0 and no advance happens.
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        _cardSources.InvalidateCache();
                        Cards?.Clear();
                        await LoadCards();
                    });
                    break;
            }
        }

        #region Commands

        private async Task LoadCards(bool setCurrentCard = true, bool reload = false)
        {
            // Every exit path below, including the null result, sets this back to false.
            IsLoadingCards = true;

            var currentCardPosition = 0;

            // Records where the user was. For example, a current card at index 2 of 5 gives
            // position 2. A card no longer in the list gives IndexOf -1, which later counts as no
            // position.
            if (Cards is { Count: > 0 } && CurrentCard is not null && setCurrentCard)
            {
                currentCardPosition = Cards.IndexOf(CurrentCard);
            }

            if (reload)
            {
                _cardSources.InvalidateCache();
            }

            _cardsList = await _cardSources.GetCards();

            // A null fetch leaves the existing Cards collection and CurrentCard unchanged.
            if (_cardsList == null)
            {
                IsLoadingCards = false;
                return;
            }


            // The old collection is emptied only when not keeping the place. A fresh collection is
            // assigned right after either way, which raises a property change because the setter
            // compares by reference.
            if (Cards is { Count: > 0 } && !setCurrentCard)
            {
                Cards.Clear();
            }

            Cards = [];

            // The filters from ClearCards are deferred LINQ queries, so they run here, during the
            // enumeration, against the User at that moment.
            foreach (var card in ClearCards(_cardsList))
            {
                Cards.Add(card);

                // Only a map card that reached its maximum activity and has a recorded last
                // activity time can start the 24-hour lock.
                if (card is
                        { EnumResourceType: CardResourceTypeEnum.CurrentMapCardModel, UserMapCard.IsMaxActivity: true }
                    && card.UserMapCard.LastActivityTime != null)
                {
                    var timeToCheckCanContinue = card.UserMapCard.LastActivityTime.Value.ToLocalTime();

                    // A last activity time later than now is skipped, so such a card neither
                    // blocks nor starts the countdown.
                    if (DateTime.Now.Subtract(timeToCheckCanContinue) < TimeSpan.Zero)
                    {
                        continue;
                    }

                    // Cleared again only by OnCountdownCompleted; a later load that finds no
                    // blocked card does not reset it.
                    BlockedMaxActivities = true;
                    await LoadTimeAsync(timeToCheckCanContinue);
                }
            }


            // Continuing the example, position 2 in a new list of 6 makes index 3 current.
            // Position 0 never advances, and neither does the last index, because position + 1
            // would be out of range.
            if (currentCardPosition > 0 && currentCardPosition + 1 < Cards.Count && setCurrentCard)
            {
                CurrentCard = Cards[currentCardPosition + 1];
            }

            IsLoadingCards = false;
        }

        /// <summary>
        /// Holds the last sequence returned by GetCards, before filtering.
        /// </summary>
        private IEnumerable<CardModel> _cardsList;

        /// <summary>
        /// Drops cards whose resource type is null or not a defined enum value, then, when a user
        /// is known, removes cards that do not apply to that user's language, couple state and
        /// premium state.
        /// </summary>
        private IEnumerable<CardModel> ClearCards(IEnumerable<CardModel> cards)
        {
            // Built on every call, so the check follows the enum's current members.
            var cardResourcesTypes = Enum.GetValues(typeof(CardResourceTypeEnum)).Cast<CardResourceTypeEnum>()
                .ToList();
            cards = cards.Where(card =>
                card.EnumResourceType != null && cardResourcesTypes.Contains(card.EnumResourceType.Value));

            // Without a user, only the resource type check applies and premium, couple and
            // next-step cards all pass.
            if (User == null)
            {
                return cards;
            }

            // Spanish users lose the plain premium card, and every other language loses the
            // premium webinar card. For example, an "en" user keeps MakePremiumCardModel but not
            // MakePremiumWebinarCardModel.
            cards = cards.Where(x =>
                User.Language == "es"
                    ? x.EnumResourceType != CardResourceTypeEnum.MakePremiumCardModel
                    : x.EnumResourceType != CardResourceTypeEnum.MakePremiumWebinarCardModel);

            if (User.IsCouple)
            {
                cards = cards.Where(x => x.EnumResourceType != CardResourceTypeEnum.CoupleInvitationCardModel);
            }

            if (User.IsPremium)
            {
                // Premium users see neither premium offer nor promotion cards; with the language
                // rule above, a Spanish premium user still may see the webinar card.
                cards = cards.Where(x => x.EnumResourceType != CardResourceTypeEnum.MakePremiumCardModel &&
                                         x.EnumResourceType != CardResourceTypeEnum.PromotionCardModel);
            }

            // Next-step cards remain only for users in a couple whose state is present and not
            // Stable.
            if (!User.IsCouple || User.CoupleDetail is { CoupleState: CoupleStateEnum.Stable })
            {
                cards = cards.Where(x => x.EnumResourceType != CardResourceTypeEnum.NexStepCardModel);
            }

            return cards;
        }

        private void CardSwipedAction()
        {
            // Swipes with no current card, or one without a Guid, are not reported.
            if (CurrentCard?.Guid == null)
            {
                return;
            }

            // CurrentCard is read again inside the queued delegate, so it reports whichever card
            // is current when the delegate runs.
            MainThread.BeginInvokeOnMainThread(async void () =>
            {
                // Cards with no detail page count as seen once swiped; all others count as
                // discarded.
                if (IsCardWithoutDetail(CurrentCard))
                {
                    await _eventSources.Seen(CurrentCard.Guid);
                }
                else
                {
                    await _eventSources.Discarded(CurrentCard.Guid);
                }
            });
        }

        private async Task CompromiseAction(string optionSelected)
        {
            // The selected option is forwarded together with the current card, not with a card
            // passed by the view.
            await NextStepsCardNavigated(optionSelected, CurrentCard);
        }

        private async Task CurrentMapCardAction(CardModel card)
        {
            // Cards without a user map do nothing.
            if (card.UserMapCard?.UserMap != null)
            {
                // A map locked by the couple shows the lock notice instead of opening the map. It
                // only applies when both the user and the card's category are available; otherwise
                // the map opens.
                if (card.UserMapCard is { LockedMapByCouple: true } && User != null && card.Category != null)
                {
                    await _journeySource.NotifyMapUserLocked(this, User, card.UserMapCard.UserMap, card.Category);
                    return;
                }

                var map = card.UserMapCard.UserMap;
                // The level title receives Order + 1, so a map with Order 2 is titled with 3. A
                // missing Map passes null to the format.
                map.TitleInMap = string.Format(
                    Translate.Text("MapOrderLevels"), map.Map?.Order + 1);

                await NavigationService.NavigateAsync("MapActivitiesPage", new NavigationParameters
                {
                    { "Category", card.Category },
                    { "Map", card.UserMapCard.UserMap }
                });
            }
        }

        private async Task GoToBalanceRelationshipAction()
        {
            await _journeySource.GoToBalanceRelationship(this, PopupService, NavigationService, BalanceRelationship, User);
        }

        private async Task DatingAction(CardModel card)
        {
            // Applies when the card asks for a completion dialog and the user has answered but the
            // partner has not.
            if (card is { ShowDialogToComplete: true, UserActivity.IsAnswered: true, CoupleUserActivity.IsAnswered: false })
            {
                // The reminder is sent only when the topic has a reminder code and the partner's
                // id is known. Success shows a snackbar and skips the dating navigation.
                if (card.Topic?.RemindNotification != null && User?.CoupleInfo?.Id != null &&
                    await _notificationSource.SendNotificationAsync(new NotificationModel()
                        {
                            Code = card.Topic?.RemindNotification,
                            UserIdToSendNotification = User.CoupleInfo.Id,
                            InstanceId = card.UserActivity.Id,
                            CoupleInstanceId = card.CoupleUserActivity?.Id,
                            Color = "#FFFFFF"
                        }))
                {
                    DisplaySnackBar(Translate.Text("ReminderHasBeenSuccessfullySent"));
                    return;
                }

                // Reached when the reminder could not be sent or its data was missing; execution
                // then still continues to the dating card selection below.
                await DisplayAlertPopup(default, default);
            }

            await _mainPageSource.SelectedDatingCard(NavigationService, card);
        }

        private async Task SelectPostAction()
        {
            // Cards without a post do nothing.
            if (CurrentCard?.Post == null)
            {
                return;
            }

            // The card Guid is passed with the post, identifying the card instance to the post
            // page.
            var par = new NavigationParameters { { "PostObject", CurrentCard.Post }, { "CardInstanceGuid", CurrentCard.Guid } };
            await NavigationService.NavigateAsync("PostPage", par);
        }

        private async Task InitiationAction(CardModel card)
        {
            // A card without a video does nothing, even if it has an image.
            if (card.Video == null)
            {
                return;
            }

            var par = new NavigationParameters
            {
                { "Animation", card.Video },
                { "Image", card.Image }
            };

            await NavigationService.NavigateAsync("VideoMediaPage", par);
        }

        private async Task ReadCardDetailAction()
        {
            if (CurrentCard == null)
            {
                return;
            }

            var cardType = CurrentCard.EnumResourceType;

            // Cards of this type open the chat instead of the detail page.
            if (cardType == CardResourceTypeEnum.NoaCardModel)
            {
                await GoToChatNoaExecute();
                return;
            }

            var pars = new NavigationParameters { { "Object", CurrentCard } };

            // Book cards ask the detail page for a "fit" image; dictionary cards ask for the
            // simple layout.
            if (cardType == CardResourceTypeEnum.BookCardModel)
            {
                pars.Add("Image", "fit");
            }

            if (cardType == CardResourceTypeEnum.DictionaryCardModel)
            {
                pars.Add("Simple", true);
            }

            await NavigationService.NavigateAsync("CardDetailPage", pars);
        }

        private async Task SelectJourneyAction()
        {
            // Set before going back so that OnNavigatedFrom adds the GoToJourney action to the
            // back navigation.
            IsNavigateToJourney = true;
            await GoBack(displayError: false);
        }

        private async Task LinkPartnerAction()
        {
            await NavigationService.NavigateAsync("LinkPartnerPage");
        }

        #endregion

        #region Functionality

        /// <summary>
        /// Starts the 24-hour countdown from the last activity time, e.g. a last activity at 09:30
        /// local unlocks at 09:30 the next day. Ticked and Completed are re-subscribed on every call,
        /// so the same Countdown keeps a single pair of handlers.
        /// </summary>
        private Task LoadTimeAsync(DateTime time)
        {
            _countdown.EndDate = time + new TimeSpan(24, 00, 0);
            _countdown.Start();
            _countdown.Ticked -= OnCountdownTicked;
            _countdown.Ticked += OnCountdownTicked;
            _countdown.Completed -= OnCountdownCompleted;
            _countdown.Completed += OnCountdownCompleted;
            // The setup is synchronous; the returned task is already complete, so awaiting it in
            // LoadCards does not wait for the countdown.
            return Task.CompletedTask;
        }

        private void OnCountdownTicked()
        {
            var text = Translate.Text("AvailableInHours");
            var time = _countdown.RemainTime;
            // Values are not zero-padded: 5 hours, 3 minutes and 9 seconds left give "5h:3m:9s"
            // after the translated prefix.
            RemainingTime = text + $"{time.Hours}h:{time.Minutes}m:{time.Seconds}s";
        }

        /// <summary>
        /// Unblocks activities and reloads from the cache with the default arguments, so the user's
        /// place is kept and any still-blocked card restarts the countdown.
        /// </summary>
        private async void OnCountdownCompleted()
        {
            BlockedMaxActivities = false;
            await LoadCards();
        }
        
        /// <summary>
        /// Card types that have no detail page; swiping one of them reports it as seen rather than
        /// discarded.
        /// </summary>
        private static readonly HashSet<CardResourceTypeEnum> CardsWithoutDetail =
        [
            CardResourceTypeEnum.QuoteCardModel,
            CardResourceTypeEnum.DictionaryCardModel,
            CardResourceTypeEnum.IdeaCardModel
        ];

        private static bool IsCardWithoutDetail(CardModel card)
        {
            // A card with a null resource type counts as having detail.
            return card.EnumResourceType is { } cardResourceType && CardsWithoutDetail.Contains(cardResourceType);
        }

        #endregion

        #region -- Public properties --

        private CardModel _currentCard;
        /// <summary>
        /// Set by the view as the user swipes; LoadCards reads it to keep the user's place and
        /// CardSwipedAction reads it to report the swiped card.
        /// </summary>
        public CardModel CurrentCard
        {
            get => _currentCard;
            set
            {
                if (Equals(_currentCard, value))
                {
                    return;
                }

                _currentCard = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<CardModel> _cards;
        /// <summary>
        /// Equals on the collection compares references, so only assigning a different instance
        /// raises a change; adding or clearing items is reported by the collection itself.
        /// </summary>
        public ObservableCollection<CardModel> Cards
        {
            get => _cards;
            set
            {
                if (Equals(_cards, value))
                {
                    return;
                }

                _cards = value;
                OnPropertyChanged();
            }
        }

        private bool _blockedMaxActivities;

        /// <summary>
        /// Set by LoadCards when a map card reached its activity limit within the last 24 hours.
        /// </summary>
        public bool BlockedMaxActivities
        {
            get => _blockedMaxActivities;
            set
            {
                if (_blockedMaxActivities == value)
                {
                    return;
                }

                _blockedMaxActivities = value;
                OnPropertyChanged();
            }
        }

        private bool _isLoadingCards;
        public bool IsLoadingCards
        {
            get => _isLoadingCards;
            set
            {
                if (_isLoadingCards == value)
                {
                    return;
                }

                _isLoadingCards = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Updated on each countdown tick; the ordinal comparison avoids raising a change when the
        /// text is identical.
        /// </summary>
        public string RemainingTime
        {
            get => _remainingTime;
            set
            {
                if (string.Equals(_remainingTime, value, StringComparison.Ordinal))
                {
                    return;
                }

                _remainingTime = value;
                OnPropertyChanged();
            }
        }

        private bool _isNavigateToJourney;
        /// <summary>
        /// Private, yet raises a change notification like the bound properties; its value is only
        /// read by OnNavigatedFrom.
        /// </summary>
        private bool IsNavigateToJourney
        {
            get => _isNavigateToJourney;
            set
            {
                if (_isNavigateToJourney == value)
                {
                    return;
                }

                _isNavigateToJourney = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region -- Public commands --

        /// <summary>
        /// Every command is assigned once in the constructor; as with the other command properties,
        /// the setter raises a change only when a different instance is assigned.
        /// </summary>
        private DelegateCommand _cardSwipedCommand;
        public DelegateCommand CardSwipedCommand
        {
            get => _cardSwipedCommand;
            set
            {
                if (Equals(_cardSwipedCommand, value))
                {
                    return;
                }

                _cardSwipedCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _dailyCommand;
        public DelegateCommand DailyCommand
        {
            get => _dailyCommand;
            set
            {
                if (Equals(_dailyCommand, value))
                {
                    return;
                }

                _dailyCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _goToBalanceRelationshipCommand;
        public DelegateCommand GoToBalanceRelationshipCommand
        {
            get => _goToBalanceRelationshipCommand;
            set
            {
                if (Equals(_goToBalanceRelationshipCommand, value))
                {
                    return;
                }

                _goToBalanceRelationshipCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _makeProCommand;
        public DelegateCommand MakeProCommand
        {
            get => _makeProCommand;
            set
            {
                if (Equals(_makeProCommand, value))
                {
                    return;
                }

                _makeProCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _readCardDetailCommand;
        public DelegateCommand ReadCardDetailCommand
        {
            get => _readCardDetailCommand;
            set
            {
                if (Equals(_readCardDetailCommand, value))
                {
                    return;
                }

                _readCardDetailCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _selectJourneyCommand;
        public DelegateCommand SelectJourneyCommand
        {
            get => _selectJourneyCommand;
            set
            {
                if (Equals(_selectJourneyCommand, value))
                {
                    return;
                }

                _selectJourneyCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Get-only, unlike the other commands, and bound to SelectJourneyAction with the category
        /// discarded.
        /// </summary>
        public DelegateCommand<CategoryModel> GoToCategoryCommand { get; }

        private DelegateCommand _selectPostCommand;
        public DelegateCommand SelectPostCommand
        {
            get => _selectPostCommand;
            set
            {
                if (Equals(_selectPostCommand, value))
                {
                    return;
                }

                _selectPostCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand<CardModel> _currentMapCardCommand;
        public DelegateCommand<CardModel> CurrentMapCardCommand
        {
            get => _currentMapCardCommand;
            set
            {
                if (Equals(_currentMapCardCommand, value))
                {
                    return;
                }

                _currentMapCardCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand<CardModel> _datingCommand;
        /// <summary>
        /// The tapped card is passed in by the view, so this may differ from CurrentCard.
        /// </summary>
        public DelegateCommand<CardModel> DatingCommand
        {
            get => _datingCommand;
            set
            {
                if (Equals(_datingCommand, value))
                {
                    return;
                }

                _datingCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand<CardModel> _initiationCommand;
        /// <summary>
        /// Opens the card's video with its image; cards without a video are ignored.
        /// </summary>
        public DelegateCommand<CardModel> InitiationCommand
        {
            get => _initiationCommand;
            set
            {
                if (Equals(_initiationCommand, value))
                {
                    return;
                }

                _initiationCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand<string> _compromiseCommand;
        /// <summary>
        /// The parameter is the chosen option string, combined with CurrentCard when the next step
        /// is handled.
        /// </summary>
        public DelegateCommand<string> CompromiseCommand
        {
            get => _compromiseCommand;
            set
            {
                if (Equals(_compromiseCommand, value))
                {
                    return;
                }

                _compromiseCommand = value;
                OnPropertyChanged();
            }
        }

        #endregion
    }
}
