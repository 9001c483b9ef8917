/*
 * Sets up the Prism application: Configure hands RegisterTypes to the builder and opens the first
 * window on the page registered as "SplashPage". RegisterTypes fills the container in two blocks.
 * The first maps service and data-source interfaces to their implementations. The second registers
 * each page for navigation, most of them with an explicit view model. Nothing is resolved here:
 * Prism builds a service or page only when a constructor or a navigation request asks for it, so
 * the order of registrations carries no meaning.
 */
using velvivan.Libraries.Services.AppMedia;
using velvivan.Libraries.Services.AppPermissions;
using velvivan.Libraries.Services.ChatAI;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.Firebase;
using velvivan.Libraries.Services.HubSpot;
using velvivan.Libraries.Services.OptionsSettingsNavigations;
using velvivan.Libraries.Services.Pages;
using velvivan.Libraries.Services.Purchase;
using velvivan.Libraries.Services.TabbedPages;
using velvivan.Libraries.Services.Timeago;
using velvivan.Libraries.Services.Utils;
using velvivan.Libraries.Services.Utils.Contracts;
using velvivan.Models.ActivitiesTopic;
using velvivan.Models.Cards;
using velvivan.Models.Categories;
using velvivan.Models.Events;
using velvivan.Models.FeelU;
using velvivan.Models.Posts;
using velvivan.Models.Product;
using velvivan.Models.Promotions;
using velvivan.Models.Purchases;
using velvivan.Models.Quiz.InitialQuiz;
using velvivan.Models.Quiz.UserQuiz;
using velvivan.Models.SelfEvaluation;
using velvivan.Models.UserMaps;
using velvivan.ViewModels;
using velvivan.ViewModels.ActivityPremium;
using velvivan.ViewModels.Card;
using velvivan.ViewModels.Chat;
using velvivan.ViewModels.FeelU;
using velvivan.ViewModels.Home;
using velvivan.ViewModels.Home.Journey;
using velvivan.ViewModels.Home.Main;
using velvivan.ViewModels.InitialQuiz;
using velvivan.ViewModels.Journeys;
using velvivan.ViewModels.Learning;
using velvivan.ViewModels.LinkPartner;
using velvivan.ViewModels.LoginRegister;
using velvivan.ViewModels.Me;
using velvivan.ViewModels.Notifications;
using velvivan.ViewModels.Purchases;
using velvivan.ViewModels.Roulette;
using velvivan.ViewModels.Us;
using velvivan.ViewModels.Walkthrough;
using velvivan.Views;
using velvivan.Views.ActivityPremium;
using velvivan.Views.Cards;
using velvivan.Views.Chat;
using velvivan.Views.FeelU;
using velvivan.Views.Home;
using velvivan.Views.InitialQuiz;
using velvivan.Views.Journeys;
using velvivan.Views.Learning;
using velvivan.Views.LinkPartner;
using velvivan.Views.LoginRegister;
using velvivan.Views.Me;
using velvivan.Views.Notfications;
using velvivan.Views.Purchases;
using velvivan.Views.Roulette;
using velvivan.Views.TemplateViews;
using velvivan.Views.Us;
using velvivan.Views.Walkthrough;
using velvivan.Models.Walkthrough;
using velvivan.Models;
using velvivan.Models.Notification;
using velvivan.Models.User;
using velvivan.Models.UserActivity;
using velvivan.Models.Dialogs;


namespace velvivan
{

    /// <summary>
    /// Holds no state; Configure is its only public member, and RegisterTypes is reached only
    /// through it.
    /// </summary>
    public static class PrismStartup
    {
        /// <summary>
        /// Returns nothing itself; the Prism builder keeps the registration callback and the start
        /// page name and applies both when the app is built.
        /// </summary>
        public static void Configure(PrismAppBuilder builder)
        {
            // RegisterTypes is passed as a callback, not called, so the registrations run when
            // Prism sets up its container. The string "SplashPage" must match a navigation key,
            // and RegisterForNavigation keys pages by class name, so it finds the SplashPage
            // registered with SplashPageViewModel below. Renaming that class without changing this
            // string leaves startup with no page to open.
            builder.RegisterTypes(RegisterTypes)
                .CreateWindow("SplashPage");
        }

        /// <summary>
        /// Receives Prism's registry from the builder. Every call in it uses Register or
        /// RegisterForNavigation; none registers a singleton or a ready-made instance.
        /// </summary>
        static void RegisterTypes(IContainerRegistry containerRegistry)
        {
            /**************NEW SERVICES ************************/
            containerRegistry.Register<IActivityTopicPremiumSources, ActivityTopicPremiumCacheController>();
            // Register<TInterface, TImplementation> is Prism's transient registration: each
            // resolve creates a new implementation instance, so two view models asking for the
            // same interface get separate objects. State a class here keeps in instance fields is
            // therefore not shared between consumers; only static state would be.
            containerRegistry.Register<IAppEssentialService, AppEssentialService>();
            containerRegistry.Register<IApplicableUserSource, ApplicableUserCacheController>();
            containerRegistry.Register<IBadgeService, BadgeService>();
            containerRegistry.Register<ICardSources, CardCacheController>();
            containerRegistry.Register<ICategorySource, CategoriesCacheController>();
            // The interface is written with its full namespace, which fixes exactly which
            // IChatClient type is bound to ChatClientServices. A consumer must inject that same
            // type for the container to resolve it.
            containerRegistry.Register<velvivan.Libraries.Services.ChatAI.IChatClient, ChatClientServices>();
            containerRegistry.Register<ICommunicationServicesAccessTokens, CommunicationServicesAccessTokens>();
            containerRegistry.Register<ICoupleSource, CoupleCacheController>();
            containerRegistry.Register<IDailyCoupleActivitySource, DailyCoupleActivitySourceCacheController>();
            containerRegistry.Register<IDialogSource, DialogCacheController>();
            containerRegistry.Register<IEventSources, EventCacheController>();
            containerRegistry.Register<IFeelUSource, FeelUCacheController>();
            // Like the other services in this block, each consumer gets a fresh instance; the
            // container resolves constructor parameters of FirebaseAnalyticsService from these
            // same registrations.
            containerRegistry.Register<IFirebaseAnalyticsService, FirebaseAnalyticsService>();
            containerRegistry.Register<IGetDeviceInfo, GetDeviceInfo>();
            containerRegistry.Register<IHomeService, HomeService>();
            containerRegistry.Register<IHubSpotService, HubSpotService>();
            containerRegistry.Register<IInAppBillingService, InAppBillingService>();
            containerRegistry.Register<IInitialQuizSource, InitialQuizCacheController>();
            containerRegistry.Register<IInitialQuizStatsSource, InitialQuizStatsCacheController>();
            containerRegistry.Register<IJourneySource, JourneySource>();
            containerRegistry.Register<IMainDialogSource, MainDialogCacheController>();
            containerRegistry.Register<IMainPageSource, MainPageSource>();
            containerRegistry.Register<IMediaService, MediaService>();
            containerRegistry.Register<INotificationSource, NotificationCacheController>();
            containerRegistry.Register<IOptionsSettingsNavigations, OptionsSettingsNavigations>();
            containerRegistry.Register<IPermissionsService, PermissionsService>();
            containerRegistry.Register<IPopupService, PopupService>();
            // IPostSources and IPostsSources differ by one letter and map to PostCacheController
            // and PostsCacheController. They are separate container keys, so injecting one never
            // yields the other's implementation. The same pairing holds for
            // UserActivity/UserActivities, UserInAppNotification/UserInAppNotifications and
            // UserMap/UserMaps.
            containerRegistry.Register<IPostSources, PostCacheController>();
            containerRegistry.Register<IPostsSources, PostsCacheController>();
            containerRegistry.Register<IProductSource, ProductCacheController>();
            containerRegistry.Register<IPurchaseService, PurchaseService>();
            containerRegistry.Register<IPushNotificationService, PushNotificationService>();
            containerRegistry.Register<IRateDialogsSource, RateDialogsCacheController>();
            containerRegistry.Register<IRemoteConfigurationService, RemoteConfigurationService>();
            containerRegistry.Register<IReviewAppService, ReviewAppService>();
            containerRegistry.Register<ISelfEvaluationSources, SelfEvaluationCacheController>();
            containerRegistry.Register<IShareService, ShareService>();
            // The current time comes through the container like every other service. Code that
            // takes ISystemTime by injection gets SystemTime here, and a different implementation
            // can be supplied by changing only this line.
            containerRegistry.Register<ISystemTime, SystemTime>();
            containerRegistry.Register<ITabbedPageService, TabbedPageService>();
            containerRegistry.Register<IUserActivitiesSource, UserActivitiesCacheController>();
            containerRegistry.Register<IUserActivitySource, UserActivityCacheController>();
            containerRegistry.Register<IUserAnswerSource, UserAnswerCacheController>();
            containerRegistry.Register<IUserInAppNotificationSources, UserInAppNotificationCacheController>();
            containerRegistry.Register<IUserInAppNotificationsSources, UserInAppNotificationsCacheController>();
            containerRegistry.Register<IUserMapSource, UserMapCacheController>();
            containerRegistry.Register<IUserMapsSource, UserMapsCacheController>();
            containerRegistry.Register<IUserModalNotificationSources, UserModalNotificationCacheController>();
            containerRegistry.Register<IUserQuizSource, UserQuizCacheController>();
            containerRegistry.Register<IUserSource, UserCacheController>();
            containerRegistry.Register<IUsersChatAi, UsersChatAiController>();
            containerRegistry.Register<IWalkthroughSource, WalkthroughCacheController>();

            /**************END SERVICES ************************/


            containerRegistry.RegisterForNavigation<ActivityMultipleCategorizedAnswerPage, ActivityMultipleCategorizedAnswerPageViewModel>();
            // RegisterForNavigation<TView, TViewModel> stores the page under its class name.
            // Navigating to "CardsPage", for example, builds a CardsPage and gives it a new
            // CardsPageViewModel as binding context, with that view model's constructor
            // dependencies resolved from the registrations above. A view model depending on an
            // interface absent from that list fails when its page is first navigated to, not at
            // startup.
            containerRegistry.RegisterForNavigation<ActivityMultipleCategorizedPreviewPage, ActivityMultipleCategorizedPreviewPageViewModel>();
            containerRegistry.RegisterForNavigation<ActivitySelectMultipleCategorizedPage, ActivitySelectMultipleCategorizedPageViewModel>();
            containerRegistry.RegisterForNavigation<ActivitySelectMultiplePage, ActivitySelectMultiplePageViewModel>();
            containerRegistry.RegisterForNavigation<ActivitySelectRandomCouponPage, ActivitySelectRandomCouponPageViewModel>();
            containerRegistry.RegisterForNavigation<ActivitySelectRandomOrCreateCustomOptionPage, ActivitySelectRandomOrCreateCustomOptionPageViewModel>();
            containerRegistry.RegisterForNavigation<ActivitySelectRandomPage, ActivitySelectRandomPageViewModel>();
            containerRegistry.RegisterForNavigation<ActivitySpeedCallAnsweredPage, ActivitySpeedCallAnsweredPageViewModel>();
            containerRegistry.RegisterForNavigation<ActivitySpeedCallPage, ActivitySpeedCallPageViewModel>();
            containerRegistry.RegisterForNavigation<ActivityTruthOrDarePage, ActivityTruthOrDarePageViewModel>();
            containerRegistry.RegisterForNavigation<AnswerActivityPage, AnswerActivityPageViewModel>();
            containerRegistry.RegisterForNavigation<AnswerCouponActivityPage, AnswerCouponActivityPageViewModel>();
            // The base page and view model are reached through partial namespaces because those
            // namespaces are not imported. The navigation key is still the bare class name
            // "AnswerPage", and keys ignore namespaces, so another page class named AnswerPage
            // would compete for the same key.
            containerRegistry.RegisterForNavigation<Views.Base.AnswerPage, ViewModels.Base.AnswerPageViewModel>();
            // No view model type is named here. Any binding context comes from Prism's
            // ViewModelLocator conventions or from the page itself; the same holds for BlursPage,
            // EntriesPage and LabelsPage.
            containerRegistry.RegisterForNavigation<AvatarsPage>();
            containerRegistry.RegisterForNavigation<BalanceRelationshipQuizPage, BalanceRelationshipQuizPageViewModel>();
            containerRegistry.RegisterForNavigation<BalanceRelationshipResultPage, BalanceRelationshipResultPageViewModel>();
            containerRegistry.RegisterForNavigation<BlursPage>();
            containerRegistry.RegisterForNavigation<CardDetailPage, CardDetailPageViewModel>();
            containerRegistry.RegisterForNavigation<CardsPage, CardsPageViewModel>();
            containerRegistry.RegisterForNavigation<ChatNoaPage, ChatNoaPageViewModel>();
            containerRegistry.RegisterForNavigation<CoupleDetailsPage, CoupleDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<CreatedAccountPage, CreatedAccountPageViewModel>();
            containerRegistry.RegisterForNavigation<DailyCardPage, DailyCardPageViewModel>();
            containerRegistry.RegisterForNavigation<DarePage, DarePageViewModel>();
            containerRegistry.RegisterForNavigation<DiscoverPage, DiscoverPageViewModel>();
            containerRegistry.RegisterForNavigation<EntriesPage>();
            containerRegistry.RegisterForNavigation<FeelUDetailPage, FeelUDetailPageViewModel>();
            containerRegistry.RegisterForNavigation<FeelUListPage, FeelUListPageViewModel>();
            // HomePage and MainPage are separate keys, each with its own view model. A navigation
            // string chooses between them by exact class name.
            containerRegistry.RegisterForNavigation<HomePage, HomePageViewModel>();
            containerRegistry.RegisterForNavigation<JourneyPage, JourneyPageViewModel>();
            containerRegistry.RegisterForNavigation<LabelsPage>();
            containerRegistry.RegisterForNavigation<LinkPartnerPage, LinkPartnerPageViewModel>();
            containerRegistry.RegisterForNavigation<LoginPage, LoginPageViewModel>();
            containerRegistry.RegisterForNavigation<MainPage, MainPageViewModel>();
            containerRegistry.RegisterForNavigation<MapActivitiesPage, MapActivitiesPageViewModel>();
            containerRegistry.RegisterForNavigation<MapDetailPage, MapDetailPageViewModel>();
            containerRegistry.RegisterForNavigation<MapNewInitialQuizPage, MapNewInitialQuizPageViewModel>();
            containerRegistry.RegisterForNavigation<MapSelfEvaluationPage, MapSelfEvaluationPageViewModel>();
            containerRegistry.RegisterForNavigation<MePage, MePageViewModel>();
            containerRegistry.RegisterForNavigation<MyDataPage, MyDataPageViewModel>();
            containerRegistry.RegisterForNavigation<NoInternetConnectionPage, NoInternetConnectionPageViewModel>();
            containerRegistry.RegisterForNavigation<NotificationPage, NotificationPageViewModel>();
            containerRegistry.RegisterForNavigation<OthersPlansPage, OthersPlansPageViewModel>();
            containerRegistry.RegisterForNavigation<PassStablePage, PassStablePageViewModel>();
            containerRegistry.RegisterForNavigation<PostListPage, PostListPageViewModel>();
            containerRegistry.RegisterForNavigation<PostPage, PostPageViewModel>();
            containerRegistry.RegisterForNavigation<PostQuizInstructionsPage, PostQuizInstructionsPageViewModel>();
            containerRegistry.RegisterForNavigation<PostQuizPage, PostQuizPageViewModel>();
            containerRegistry.RegisterForNavigation<PostQuizResultsPage, PostQuizResultsPageViewModel>();
            containerRegistry.RegisterForNavigation<RecoverPasswordPage, RecoverPasswordPageViewModel>();
            containerRegistry.RegisterForNavigation<RegisterOptionsPage, RegisterOptionsPageViewModel>();
            containerRegistry.RegisterForNavigation<RegisterPage, RegisterPageViewModel>();
            containerRegistry.RegisterForNavigation<RegisterUpdateProfilePage, RegisterUpdateProfilePageViewModel>();
            containerRegistry.RegisterForNavigation<ResponseDarePage, ResponseDarePageViewModel>();
            containerRegistry.RegisterForNavigation<RoulettePage, RoulettePageViewModel>();
            containerRegistry.RegisterForNavigation<SavedPostsPage, SavedPostsPageViewModel>();
            containerRegistry.RegisterForNavigation<SelectLanguagePage, SelectLanguagePageViewModel>();
            containerRegistry.RegisterForNavigation<SelfEvaluationResultPage, SelfEvaluationResultPageViewModel>();
            containerRegistry.RegisterForNavigation<SharedActivityPage, SharedActivityPageViewModel>();
            // SplashPageViewModel is named through the ViewModels namespace. This is the page the
            // startup window opens under the "SplashPage" key given in Configure.
            containerRegistry.RegisterForNavigation<SplashPage, ViewModels.SplashPageViewModel>();
            containerRegistry.RegisterForNavigation<SubscriptionPackPage, SubscriptionPackPageViewModel>();
            containerRegistry.RegisterForNavigation<SuccessGoPremiumPage, SuccessGoPremiumPageViewModel>();
            containerRegistry.RegisterForNavigation<TemplatePage, TemplatePageViewModel>();
            containerRegistry.RegisterForNavigation<UnsubscribeFormPage, UnsubscribeFormPageViewModel>();
            containerRegistry.RegisterForNavigation<UsPage, UsPageViewModel>();
            containerRegistry.RegisterForNavigation<UserActivitiesPage, UserActivitiesPageViewModel>();
            containerRegistry.RegisterForNavigation<VideoMediaPage, VideoMediaPageViewModel>();
            containerRegistry.RegisterForNavigation<WalkthroughPage, WalkthroughPageViewModel>();
            // WelcomePageViewModel is written with its LoginRegister namespace to select that
            // exact type. Like every page here, WelcomePage is keyed by its class name,
            // "WelcomePage".
            containerRegistry.RegisterForNavigation<WelcomePage, ViewModels.LoginRegister.WelcomePageViewModel>();

        }
    }

}
