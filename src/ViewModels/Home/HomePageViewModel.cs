/*
 * Backs the home screen. On appearing it switches to a dark status-bar style, acts on pending
 * dynamic-link parameters stored in LocalEnv, and sets whether the Noa chat entry is shown. A new
 * navigation handles an Action parameter and then runs a fixed sequence: greeting, walkthrough
 * pages, user modal notifications one at a time, and, after a 30 second wait, a rate dialog whose
 * outcome is sent back to the rate dialog source. A back navigation only handles the Action
 * parameter. Commands open the cards, Noa chat, notification and roulette pages; tab changes go
 * through the tabbed page service.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Libraries.Services.DynamicLink;
using velvivan.Libraries.Services.OptionsSettingsNavigations;
using velvivan.Libraries.Services.Pages;
using velvivan.Libraries.Services.TabbedPages;
using velvivan.Libraries.Session;
using velvivan.Models.Dialogs;
using velvivan.Models.User;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Constants.Enums;
using velvivan.Models.Notification;
using velvivan.Models.Walkthrough;
using velvivan.Utils;
using velvivan.Views.Dialogs;

namespace velvivan.ViewModels.Home;

public class HomePageViewModel : ViewModelBase
{
    #region - Variables -

    private readonly IHomeService _homeService;
    private readonly IOptionsSettingsNavigations _optionsSettingsNavigations;
    private readonly IRateDialogsSource _rateDialogsSource;
    private readonly ITabbedPageService _tabbedPageService;
    private readonly IUserModalNotificationSources _userModalNotificationSources;
    private readonly IWalkthroughSource _walkthroughSource;

    #endregion

    #region - Bindable Properties -

    /// <summary>
    /// Bound to whether the Noa entry is shown; set from EvaluateIfIsNoaAvailable on each
    /// appearance.
    /// </summary>
    private bool _isNoaAvailable;

    public bool IsNoaAvailable
    {
        get => _isNoaAvailable;
        set
        {
            if (_isNoaAvailable == value)
                return;

            _isNoaAvailable = value;
            OnPropertyChanged(nameof(IsNoaAvailable));
        }
    }

    private string _greeting;

    public string Greeting
    {
        get => _greeting;
        set
        {
            // The comparison is ordinal, so a greeting that differs only in case still raises a
            // change.
            if (string.Equals(_greeting, value, StringComparison.Ordinal))
                return;

            _greeting = value;
            OnPropertyChanged(nameof(Greeting));
        }
    }

    private DelegateCommand _cardsCommand;

    public DelegateCommand CardsCommand
    {
        get => _cardsCommand;
        set
        {
            if (Equals(_cardsCommand, value))
                return;

            _cardsCommand = value;
            OnPropertyChanged(nameof(CardsCommand));
        }
    }

    private DelegateCommand _chatNoaCommand;

    public DelegateCommand ChatNoaCommand
    {
        get => _chatNoaCommand;
        set
        {
            if (Equals(_chatNoaCommand, value))
                return;

            _chatNoaCommand = value;
            OnPropertyChanged(nameof(ChatNoaCommand));
        }
    }

    private DelegateCommand _notificationPageCommand;

    public DelegateCommand NotificationPageCommand
    {
        get => _notificationPageCommand;
        set
        {
            if (Equals(_notificationPageCommand, value))
                return;

            _notificationPageCommand = value;
            OnPropertyChanged(nameof(NotificationPageCommand));
        }
    }

    private DelegateCommand _rouletteCommand;

    public DelegateCommand RouletteCommand
    {
        get => _rouletteCommand;
        set
        {
            if (Equals(_rouletteCommand, value))
                return;

            _rouletteCommand = value;
            OnPropertyChanged(nameof(RouletteCommand));
        }
    }
    #endregion

    #region - Constructor -

    public HomePageViewModel
    (
        INavigationService navigationService,
        IEventAggregator eventAggregator,
        IPopupService popupService,
        IUserSource userSource,
        IHomeService homeService,
        IOptionsSettingsNavigations optionsSettingsNavigations,
        IRateDialogsSource rateDialogsSource,
        ITabbedPageService tabbedPageService,
        IUserModalNotificationSources userModalNotificationSources,
        IWalkthroughSource walkthroughSource
    )
        : base(navigationService, eventAggregator, popupService, userSource)
    {
        _homeService = homeService;
        _optionsSettingsNavigations = optionsSettingsNavigations;
        _rateDialogsSource = rateDialogsSource;
        _tabbedPageService = tabbedPageService;
        _userModalNotificationSources = userModalNotificationSources;
        _walkthroughSource = walkthroughSource;

        InitializeCommands();
    }

    #endregion

    #region - Overrides -

    /// <summary>
    /// EvaluateDynamicLink is awaited first, so IsNoaAvailable is set only after its 500 ms wait,
    /// while the main-thread work it queued may still be running.
    /// </summary>
    public override async void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Dark);

        await EvaluateDynamicLink();
        IsNoaAvailable = EvaluateIfIsNoaAvailable();
    }

    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        var mode = parameters.GetNavigationMode();

        switch (mode)
        {
            case NavigationMode.Back:
                // A back navigation re-reads only the Action parameter and shows no greeting,
                // walkthrough or popups again.
                ReloadPage(parameters);
                break;
            case NavigationMode.New:
                // The "Action" parameter is handled before LoadPage starts, so a tab switch
                // requested here is not held back by the popups or the rate prompt wait.
                EvaluateNavigationParameters(parameters);
                await LoadPage();
                break;
        }
    }
    #endregion
    
    #region - Private methods -

    /// <summary>
    /// Each step is awaited, so all walkthrough pages open one after another before the user
    /// modals, and the rate dialog's 30 second wait starts only after the modals are done.
    /// </summary>
    private async Task LoadPage(bool reload = false)
    {
        Greeting = _homeService.GetGreeting();

        await GetWalkthroughAndDisplay();
        await GetAndDisplayUserModals();
        
        await DisplayRateDialog();
    }

    private void ReloadPage(INavigationParameters parameters)
    {
        EvaluateNavigationParameters(parameters);
    }

    /// <summary>
    /// Example: Action = "GoToJourney" switches to tab 1; any other value is ignored.
    /// </summary>
    private void EvaluateNavigationParameters(INavigationParameters parameters)
    {
        if (!parameters.ContainsKey("Action"))
            return;
		
        var goToPage = parameters.GetValue<string>("Action");

        if (goToPage == "GoToJourney")
            _tabbedPageService.ChangeTab(1);
    }

    /// <summary>
    /// Both flags on the user must be true; a null User gives false.
    /// </summary>
    private bool EvaluateIfIsNoaAvailable()
    {
        if (User == null)
            return false;
        
        return User.IsNoaAvailable && User.IsRealPremium;
    }

    /// <summary>
    /// Select is lazy, so each NavigationParameters holding one walkthrough under "Object" is built
    /// as the loop reaches it. Each WalkthroughPage navigation is awaited before the next one
    /// starts. Null or empty data opens nothing.
    /// </summary>
    private async Task GetWalkthroughAndDisplay()
    {
        var data = await _walkthroughSource.Get();
        if (data == null) return;

        var walkthroughList = data.ToList();
        if (walkthroughList.Count == 0) return;

        var parametersList = walkthroughList
            .Select(walkthrough => new NavigationParameters
            {
                { "Object", walkthrough }
            });

        foreach (var parameters in parametersList)
        {
            await NavigationService.NavigateAsync("WalkthroughPage", parameters);
        }
    }
    
    /// <summary>
    /// The outer try covers fetching the list and the inner one each notice, so a failing popup or
    /// navigation is logged and sent to Crashes while later notices are still shown. Each notice
    /// waits one second first, and a formatted text is used over the template's own text whenever
    /// it is not null.
    /// </summary>
    private async Task GetAndDisplayUserModals()
    {
        try
        {
            if (User == null) return;
            
            var data = await _userModalNotificationSources.Get();
            var userModals = data.ToList();
        
            if (userModals.Count == 0) return;
        
            foreach (var userModalNotification in userModals)
            {
                await Task.Delay(1000);

                var modalNotification = userModalNotification.ModalNotification;
                // A notice without ModalNotification is skipped and the loop moves to the next.
                if (modalNotification == null)
                    continue;

                try
                {
                    var popupDismissed = await PopupService.Show(new InformationPopup(new PopupParameters
                    {
                        Image = modalNotification.Image,
                        Title = userModalNotification.TitleFormatted ?? modalNotification.Title,
                        Message = userModalNotification.DescriptionFormatted ?? modalNotification.Description,
                        ButtonText = userModalNotification.ButtonTextPrimaryFormatted ?? modalNotification.ButtonTextPrimary,
                        SecondaryButtonText = userModalNotification.ButtonTextSecondaryFormatted ?? modalNotification.ButtonTextSecondary,
                        InstructionTitle = modalNotification.InstructionsTitle,
                        InstructionDescription = modalNotification.InstructionsDescription,
                        CenterContent = true,
                        CenterButtons = true
                    }));

                    // When the popup returns something other than PopupResults, the loop moves on
                    // before Delete, so the notice is kept.
                    if (popupDismissed is not PopupResults popupResults) 
                        continue;

                    var screenName = modalNotification.ScreenName;
                    var isSecondaryButtonAction = modalNotification.IsSecondaryButtonAction;
                    
                    // IsSecondaryButtonAction picks which button navigates: false means the
                    // primary (Action), true means the secondary. Example: with it true, a
                    // secondary tap and a set ScreenName navigate there. Delete runs either way,
                    // even when no button navigated.
                    if (popupResults.Action && !isSecondaryButtonAction && screenName != null)
                        await NavigationService.NavigateAsync(screenName);

                    if (popupResults.SecondaryAction && isSecondaryButtonAction && screenName != null)
                        await NavigationService.NavigateAsync(screenName);

                    await _userModalNotificationSources.Delete(userModalNotification.Id);
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                    LocalEnv.Instance.Log.Error($"Failed to display modal notification. {e.Message}");
                }
            }
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error($"Failed to retrieve and display user modal notifications. {e.Message}");
        }
    }
    
    /// <summary>
    /// Only the first dialog in the list is shown, after a 30 second wait; a null User skips
    /// everything.
    /// </summary>
    private async Task DisplayRateDialog()
    {
        if (User == null) return;

        await Task.Delay(30000);
        
        var data = await _rateDialogsSource.Get();
        if (data == null) return;

        var rateDialogList = data.ToList();
        if (rateDialogList.Count == 0) return;

        var rateDialog = rateDialogList.First();

        try
        {
            var popupDismissed = await PopupService.Show(new InformationPopup(new PopupParameters
            {
                Image = rateDialog.Image,
                Title = rateDialog.Title,
                Message = rateDialog.Description,
                ButtonText = rateDialog.ButtonText,
                SecondaryButtonText = rateDialog.SecondaryButtonText,
                CenterContent = true,
                CenterButtons = true
            })) as PopupResults;

            if (popupDismissed == null) return;

            // An empty screenName at the end means no button led anywhere, and then neither the
            // option setting nor the update is sent.
            var screenName = string.Empty;
            var userId = new List<int?> { User.Id };
            // The payload for Update always holds the user id under "users"; "users_ready" is
            // added only when a button leads to a screen.
            var parameters = new Dictionary<string, object>
            {
                { "users", userId }
            };

            // A secondary tap that is an action but has no ScreenName returns here, before the
            // primary button is checked.
            if (popupDismissed.SecondaryAction && rateDialog.IsSecondaryButtonAction)
            {
                if (rateDialog.ScreenName == null) return;

                screenName = rateDialog.ScreenName;
                parameters.Add("users_ready", userId);
            }

            // The primary button goes to "RateApp" whether or not the secondary button is an action.
            if (popupDismissed.Action)
            {
                screenName = "RateApp";
                parameters.Add("users_ready", userId);
            }

            if (string.IsNullOrEmpty(screenName))
                return;

            // Opening the chosen option setting and updating the dialog record run concurrently; a
            // failure in either ends in the catch below.
            await Task.WhenAll
            (
                _optionsSettingsNavigations.SelectedOptionSetting
                (
                    screenName,
                    User,
                    null,
                    Libraries.i18n.Translate.Text("AppFeedback"),
                    Libraries.i18n.Translate.Text("AppFeedbackDescription")
                ),

                _rateDialogsSource.Update(rateDialog.Id, parameters)
            );
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error($"Failed to display rate dialog. {e.Message}");
        }
    }

    /// <summary>
    /// Waits 500 ms, then reads the shared DynamicLinkParameters and handles them on the main
    /// thread. A tab name switches tabs, a page name navigates ("NoaPage" through the Noa chat
    /// path), and an invitation code opens LinkPartnerPage. The tab and page branches clear the
    /// stored parameters once handled; the invitation branch leaves them as they are.
    /// </summary>
    private async Task EvaluateDynamicLink()
    {
        await Task.Delay(500);
        var dynamicLinkParams = LocalEnv.Instance.DynamicLinkParameters;
        
        LocalEnv.Instance.Log.Info($"EvaluateDynamicLink: {dynamicLinkParams}");

        if (dynamicLinkParams == null)
            return;

        MainThread.BeginInvokeOnMainThread(async void () =>
        {
            if (!string.IsNullOrEmpty(dynamicLinkParams.NavigationTab))
            {
                SelectPageCommandAction(dynamicLinkParams.NavigationTab);
                LocalEnv.Instance.DynamicLinkParameters = null;
            }

            if (!string.IsNullOrEmpty(dynamicLinkParams.NavigationPage))
            {
                if (dynamicLinkParams.NavigationPage == "NoaPage")
                {
                    await GoToChatNoaExecute();
                }
                else
                {
                    await RunSafe(NavigationService.NavigateAsync(dynamicLinkParams.NavigationPage));
                }

                LocalEnv.Instance.DynamicLinkParameters = null;
            }

            if (!string.IsNullOrEmpty(dynamicLinkParams.InvitationCode))
            {
                await RunSafe(NavigationService.NavigateAsync("LinkPartnerPage"));
            }
        });
    }

    /// <summary>
    /// Example: "UsPage" maps to tab 3; an unknown name falls to tab 0, the same tab as
    /// "HomeCardPage".
    /// </summary>
    private void SelectPageCommandAction(string selectedPage)
    {
        var selectedTab = selectedPage switch
        {
            "HomeCardPage" => 0,
            "JourneyPage" => 1,
            "DiscoveryPage" => 2,
            "UsPage" => 3,
            "MePage" => 4,
            _ => 0
        };
        
        _tabbedPageService.ChangeTab(selectedTab);
    }
    #endregion
    
    #region - Commands -

    /// <summary>
    /// CardsPage and RoulettePage navigation go through RunSafe; the NotificationPage navigation is
    /// awaited directly.
    /// </summary>
    private void InitializeCommands()
    {
        CardsCommand = new DelegateCommand(async () =>
            await RunSafe(NavigateTo("CardsPage"))
        );

        ChatNoaCommand = new DelegateCommand(async () => await GoToChatNoaExecute());
        
        NotificationPageCommand = new DelegateCommand(async () =>
            await NavigateTo("NotificationPage")
        );
        
        RouletteCommand = new DelegateCommand(async () =>
            await RunSafe(NavigateTo("RoulettePage"))
        );
    }
    #endregion
}
