/*
 * Runs a prize roulette for signed-in couples and routes the user to the page of the prize won.
 * SpinAction checks the user and the connection, sends unlinked users to LinkPartnerPage and free
 * users with no spins to SubscriptionPackPage, and otherwise draws a prize through
 * GetAwardAndUpdateUser while keeping the spin state for at least three seconds. The prize is
 * shown in a popup whose primary button opens the matching activity page and whose secondary
 * button returns. On back navigation the "ResponseSent" flag is kept in IsAnswer, forwarded again
 * in OnNavigatedFrom, and EvaluateParameters may open a follow-up page.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Networking;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.Firebase;
using velvivan.Libraries.Session;
using velvivan.Models.Dialogs;
using velvivan.Models.Product;
using velvivan.Models.User;
using velvivan.Utils;
using velvivan.ViewModels.Home.Main;
using velvivan.Views.Dialogs;

namespace velvivan.ViewModels.Roulette
{
    public class RoulettePageViewModel : ViewModelBase
    {
        private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;
        private readonly IMainPageSource _mainPageSource;
        private readonly IProductSource _productSource;
        
        /// <summary>
        /// Starts true so the button works before the first spin; it is false only while a spin
        /// attempt runs.
        /// </summary>
        private bool _spinButtonEnable = true;
        
        /// <summary>
        /// Set only by GetAwardAndUpdateUser; null means there is no prize to show.
        /// </summary>
        private ProductModel _award;

        public ProductModel Award
        {
            get => _award;
            set
            {
                if (Equals(_award, value)) return;
                _award = value;
                OnPropertyChanged(nameof(Award));
            }
        }
        
        /// <summary>
        /// Raised at the start of a spin attempt and lowered on every exit path of SpinAction.
        /// </summary>
        private bool _spin;

        public bool Spin
        {
            get => _spin;
            set
            {
                if (_spin == value) return;
                _spin = value;
                OnPropertyChanged(nameof(Spin));
            }
        }
        
        public bool SpinButtonEnable
        {
            get => _spinButtonEnable;
            set
            {
                if (_spinButtonEnable == value) return;
                _spinButtonEnable = value;
                OnPropertyChanged(nameof(SpinButtonEnable));
            }
        }
        
        private DelegateCommand _spinCommand;

        public DelegateCommand SpinCommand
        {
            get => _spinCommand;
            set
            {
                if (Equals(_spinCommand, value)) return;
                _spinCommand = value;
                OnPropertyChanged(nameof(SpinCommand));
            }
        }

        public RoulettePageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IPopupService popupService, IUserSource userSource,
            IFirebaseAnalyticsService firebaseAnalyticsService, IMainPageSource mainPageSource,
            IProductSource productSource)
            : base(navigationService, eventAggregator, popupService, userSource)
        {
            _firebaseAnalyticsService = firebaseAnalyticsService;
            _mainPageSource = mainPageSource;
            _productSource = productSource;
            SpinCommand = new DelegateCommand(async () => { await SpinAction(); });
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Switches the status bar to the beige style whenever the page appears.
            AppStyleStatusHelper.Change(EventAggregator, AppStyle.Beige);
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Only returns from pages opened here are handled; a fresh navigation does nothing.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                // True only when "ResponseSent" is present and set to true.
                IsAnswer = parameters.ContainsKey("ResponseSent") && parameters.GetValue<bool>("ResponseSent");
                await EvaluateParameters(parameters);
                // The snackbar is shown only when a response was reported.
                if (!IsAnswer) return;
                _mainPageSource.DisplaySnackbarByNavigationsParameters(this, parameters);
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Hands the flag on, so a "ResponseSent" received here reaches the page that is
            // navigated to next.
            parameters.Add("ResponseSent", IsAnswer);
        }

        /// <summary>
        /// A "SpeedCallShowResults" key in the returning parameters opens the Speed Call results
        /// with them; a "LinkAction" key reopens the partner-link page.
        /// </summary>
        private async Task EvaluateParameters(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("SpeedCallShowResults"))
                await NavigationService.NavigateAsync("ActivitySpeedCallAnsweredPage", parameters);
            if (!parameters.ContainsKey("LinkAction")) return;
            await NavigationService.NavigateAsync("LinkPartnerPage");
        }
        
        private async Task SpinAction()
        {
            if (User == null)
                return;

            // Returns without a message here; any notice is up to IsConnectionInternet.
            if (!IsConnectionInternet())
                return;
            
            try
            {
                Spin = true;
                SpinButtonEnable = false;
                // Cleared so the null check after the try block cannot pick up the prize of an
                // earlier spin.
                Award = null;

                if (!User.IsCouple)
                {
                    // Keeps the spin state for three seconds before sending an unlinked user to
                    // link a partner.
                    await Task.Delay(3000);
                    await NavigationService.NavigateAsync("LinkPartnerPage");
                    SpinButtonEnable = true;
                    return;
                }
                
                // Premium or couple-dating users skip this redirect even with zero spins, but then
                // fail the SpinsRemaining check below, so no prize is drawn and the method ends at
                // the null check.
                if (!User.IsPremium && !User.IsCoupleDating && User.SpinsRemaining == 0)
                {
                    await NavigationService.NavigateAsync("SubscriptionPackPage");
                    SpinButtonEnable = true;
                    return;
                }
                
                if (User.IsCouple && User.SpinsRemaining > 0)
                {
                    // The prize request and a three-second delay run together, so the spin state
                    // lasts at least three seconds, or longer when the request is slower.
                    await Task.WhenAll(
                        GetAwardAndUpdateUser(),
                        Task.Delay(3000)
                    );
                }
            }
            catch (Exception)
            {
                SpinButtonEnable = true;
            }
            finally
            {
                // Resets the flags on every path, including the early returns inside the try
                // block.
                Spin = false;
                SpinButtonEnable = true;
            }

            // Award stays null when no spin happened or the request failed. It is cleared at
            // the start of each spin, so a previous award is not shown again.
            if (Award == null)
            {
                Spin = false;
                return;
            }

            var messageString = Award.Description;
            // Description is used as a format string whose {0} receives the partner's first name,
            // or the translated "YourPartner" text when CoupleInfo is null.
            var userToRoulette = User.CoupleInfo?.FirstName ?? Translate.Text("YourPartner");
            var result = await PopupService.Show(new InformationPopup(new PopupParameters
            {
                Title = messageString == null ? string.Empty : string.Format(messageString, userToRoulette),
                Image = Award.Image,
                ButtonText = Translate.Text("Play"),
                SecondaryButtonText = Translate.Text("BackToHome"),
                CenterContent = true,
                CenterButtons = true
            }));
            
            try
            {
                // Reloads the user after the popup closes; if that fails, the locally decremented
                // spin count stays.
                User = await UpdateUser();
            }
            catch (Exception)
            {
                SpinButtonEnable = true;
            }
            
            // Any popup result other than PopupResults is logged and the flags are reset before
            // returning.
            if (result is not PopupResults resultRoulette)
            {
                LocalEnv.Instance.Log.Error($"Error in {nameof(resultRoulette)} in {nameof(RoulettePageViewModel)}.{nameof(SpinAction)}()");
                Spin = false;
                SpinButtonEnable = true;
                return;
            }

            // The two actions are checked separately, so a result with both set would open the
            // prize page and then go back.
            if (resultRoulette.Action)
            {
                switch (Award.ProductType)
                {
                    case ProductTypeEnum.RouletteGenericActivity:
                        await GoToActivityGeneric(Award);
                        break;
                    case ProductTypeEnum.RouletteFeelu:
                        await GoToFeelUPage();
                        break;
                    case ProductTypeEnum.RouletteActivityPremium:
                        await GoToActivityPremium(Award);
                        break;
                    default:
                        await DisplayAlertPopup("", "");
                        break;
                }
            }

            if (resultRoulette.SecondaryAction)
            {
                await GoBack(false, false);
            }

            SpinButtonEnable = true;
            Spin = false;
        }

        private async Task GetAwardAndUpdateUser()
        {
            // Skips the draw while the view model is busy or has no user, leaving Award null.
            if (IsBusy || User == null)
                return;

            try
            {
                // The spin is spent before the request; if the request or the analytics call
                // throws, the catch gives it back, so a failed draw costs nothing.
                User.SpinsRemaining -= 1;
                Award = await _productSource.RouletteSpin();
                // A prize with no title is logged with an empty string.
                _firebaseAnalyticsService.LogEvent("roulette_page", "award", Award.Title ?? string.Empty);
            }
            catch (Exception)
            {
                await DisplayAlertPopup("", "");
                User.SpinsRemaining += 1;
            }
        }
        
        private async Task GoToActivityPremium(ProductModel product)
        {
            if (product.ActivityTopicPremium?.Topic == null)
                return;

            // Every activity page opened from here receives "RoulettePage" set to true.
            var parameters = new NavigationParameters { { "RoulettePage", true } };
            // Truth or Dare receives the whole premium topic object; every other type receives
            // only the UserActivityId.
            if (product.ActivityTopicPremium.Topic.ActivityType == ActivityTypeEnum.ActivityTruthOrDare)
            {
                parameters.Add("ObjectForDialog", product.ActivityTopicPremium);
            }
            else
            {
                parameters.Add("UserActivityId", product.UserActivityId);
            }

            switch (product.ActivityTopicPremium.Topic.ActivityType)
            {
                case ActivityTypeEnum.ActivitySelectMultipleRandom:
                    await NavigationService.NavigateAsync("ActivitySelectMultiplePage", parameters);
                    break;
                case ActivityTypeEnum.ActivitySelectRandomCoupon:
                    await NavigationService.NavigateAsync("ActivitySelectRandomCouponPage", parameters);
                    break;
                case ActivityTypeEnum.ActivitySelectMultipleCategorized:
                    await NavigationService.NavigateAsync("ActivitySelectMultipleCategorizedPage", parameters);
                    break;
                case ActivityTypeEnum.ActivitySelectRandom:
                    await NavigationService.NavigateAsync("ActivitySelectRandomPage", parameters);
                    break;
                case ActivityTypeEnum.ActivityTruthOrDare:
                    await NavigationService.NavigateAsync("ActivityTruthOrDarePage", parameters);
                    break;
                case ActivityTypeEnum.ActivitySpeedCall:
                    await NavigationService.NavigateAsync("ActivitySpeedCallPage", parameters);
                    break;
                case ActivityTypeEnum.ActivitySelectRandomOrCreateCustomOption:
                    await NavigationService.NavigateAsync("ActivitySelectRandomOrCreateCustomOptionPage", parameters);
                    break;
                case ActivityTypeEnum.ActivityCompleteShared:
                    await NavigationService.NavigateAsync("SharedActivityPage", parameters);
                    break;
                // Wish topics open no page.
                case ActivityTypeEnum.ActivityWish:
                    break;
                // An activity type with no page here shows an alert and writes an error to the
                // log.
                default:
                    await DisplayAlertPopup("", "");
                    LocalEnv.Instance.Log.Error("Added activity topic in roulette page to navigate.");
                    break;
            }
        }

        private async Task GoToActivityGeneric(ProductModel product)
        {
            // A generic activity prize without a UserActivityId shows an alert and stops.
            if (product.UserActivityId == null)
            {
                await DisplayAlertPopup("", "");
                return;
            }
            
            var p = new NavigationParameters
            {
                { "UserActivityId", product.UserActivityId.GetValueOrDefault() }
            };

            await Task.Delay(500);
        }
        
        private async Task GoToFeelUPage()
        {
            // The Feelu prize always opens the list page and passes no parameters.
            await NavigationService.NavigateAsync("FeelUListPage");
        }
    }
}
