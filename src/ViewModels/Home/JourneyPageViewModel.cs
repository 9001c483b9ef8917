/*
 * Shows the journey map: the couple's relationship balance, the category list with each category's
 * journey status, and the category chosen to reinforce. Data is loaded in a fixed order, balance
 * first and categories second, because the categories' status is worked out from the balance and
 * the user. On appearing, the page loads data if any is missing and then runs a status check that
 * may open a dialog or move the user to another page or tab. The private CanCalculateStatusJourney
 * flag is cleared before the page sends the user away. It is set again on back navigation, so the
 * check runs only when the user comes back.
 */
using System.Collections.ObjectModel;
using DryIoc.ImTools;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants;
using velvivan.Constants.Enums;
using velvivan.Events;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.TabbedPages;
using velvivan.Libraries.Session;
using velvivan.Models.Categories;
using velvivan.Models.Dialogs;
using velvivan.Models.Notification;
using velvivan.Models.User;
using velvivan.Utils;
using velvivan.ViewModels.Home.Journey;
using velvivan.ViewModels.Home.Main;
using velvivan.Views.Dialogs;
using Microsoft.AppCenter.Crashes;

namespace velvivan.ViewModels.Home;

public class JourneyPageViewModel : ViewModelBase
{
    
    private readonly ICategorySource _categorySource;
    private readonly IJourneySource _journeySource;
    private readonly IMainPageSource _mainPageSource;
    private readonly INotificationSource _notificationSource;
    private readonly ITabbedPageService _tabbedPageService;
    
    /// <summary>
    /// Controls whether OnAppearing runs CheckJourneyUserStatus; starts true so the first
    /// appearance runs the check.
    /// </summary>
    private bool CanCalculateStatusJourney 
    { 
        get;
        set 
        { 
            if (field == value) return; 
            field = value; 
            OnPropertyChanged(); 
        } 
    } = true;

    #region Public Properties
    
    public CategoryModel CategoryToReinforce 
    { 
        get;
        set 
        { 
            if (Equals(field, value)) return; 
            field = value; 
            OnPropertyChanged();  
        } 
    }

    public ObservableCollection<CategoryModel> Categories 
    { 
        get;
        set 
        { 
            if (Equals(field, value)) return; 
            field = value; 
            OnPropertyChanged();  
        } 
    }

    public DelegateCommand GoToStableCommand 
    { 
        get;
        set 
        { 
            if (Equals(field, value)) return; 
            field = value; 
            OnPropertyChanged();  
        } 
    }

    public DelegateCommand LinkPartnerCommand 
    { 
        get;
        set 
        { 
            if (Equals(field, value)) return; 
            field = value; 
            OnPropertyChanged();  
        } 
    }

    public DelegateCommand WhatAreMapsCommand 
    { 
        get;
        set 
        { 
            if (Equals(field, value)) return; 
            field = value; 
            OnPropertyChanged();  
        } 
    }
    
    public DelegateCommand<CategoryModel> SelectCategoryParamCommand 
    { 
        get;
        set 
        { 
            if (Equals(field, value)) return; 
            field = value; 
            OnPropertyChanged();  
        } 
    }
    
    #endregion
    
    public JourneyPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IPopupService popupService, 
        IUserSource userSource, ICategorySource categorySource, IJourneySource journeySource, IMainPageSource mainPageSource, INotificationSource notificationSource, ITabbedPageService tabbedPageService) : base(navigationService, eventAggregator, popupService, userSource)
    {
        _categorySource = categorySource;
        _journeySource = journeySource;
        _mainPageSource = mainPageSource;
        _notificationSource = notificationSource;
        _tabbedPageService = tabbedPageService;
        
        // Clears the flag before leaving, so the status check is skipped while this flag stays
        // false.
        GoToStableCommand = new DelegateCommand(async void() =>
        {
            CanCalculateStatusJourney = false;
            await NavigateTo(PageNamesEnum.PassStablePage.ToString());
        });

        // Same as above, but navigation failures go through RunSafe.
        LinkPartnerCommand = new DelegateCommand(async void() =>
        {
            CanCalculateStatusJourney = false;
            await RunSafe(NavigateTo(PageNamesEnum.LinkPartnerPage.ToString()));
        });

        SelectCategoryParamCommand = new DelegateCommand<CategoryModel>(async void(category) =>
        {
            await SelectCategoryAction(category);
        });
        
        WhatAreMapsCommand = new DelegateCommand(async void() =>
        {
            await WhatAreMapsAction();
        });

        // Another part of the app can ask for a full reload; passing true makes both loads request
        // fresh data.
        EventAggregator.GetEvent<ReloadJourneyEvent>().Subscribe(async void() => await RunSafe(LoadPage(true)));
    }

    public override async void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Beige);

        // Loads only when categories are missing or empty, or the balance is missing; otherwise
        // the data already shown is kept.
        if (Categories is null || Categories?.Count == 0 || BalanceRelationship is null)
        {
            await RunSafe(LoadPage());
        }

        if (CanCalculateStatusJourney)
        {
            await CheckJourneyUserStatus();
        }
    }

    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        // Only back navigation is handled: the flag is restored, and the page that was left can
        // pass an "Action" parameter to say what needs refreshing.
        switch (parameters.GetNavigationMode())
        {
            case NavigationMode.Back:
                CanCalculateStatusJourney = true;
                await ReloadPage(parameters);
                break;
        }
    }

    private async Task LoadPage(bool reload = false)
    {
        // Order matters: LoadCategories reads BalanceRelationship, which this call fills first.
        await LoadBalanceRelationship(_journeySource, reload);
        await LoadCategories(reload);
    }
    
    private async Task ReloadPage(INavigationParameters parameters)
    {
        // Coming back with no action just re-runs the status check, in case the user's state
        // changed on the page they left.
        if (!parameters.ContainsKey("Action"))
        {
            CanCalculateStatusJourney = true;
            await CheckJourneyUserStatus();
            return;
        }

        if (parameters.GetValue<string>("Action") == "ReloadBalanceRelationship")
        {
            // Recalculates the balance with the dialog enabled; any other action value only
            // re-runs the status check.
            await RunSafe(CalculateAndReloadBalanceRelationship(false, true));
        }
        else
        {
            await CheckJourneyUserStatus();
        }
    }

    private async Task SelectCategoryAction(CategoryModel category)
    {
        // For non-premium users, availability is overwritten here: only the category matching the
        // couple's CategoryToReinforce stays available. For example, with CategoryToReinforce 3,
        // category 3 opens its map and every other category becomes unavailable.
        if (User is { IsPremium: false })
        {
            category.Available = User?.CoupleDetail?.CategoryToReinforce == category.Id;
        }

        if (category is null || !category.Available)
        {
            // Locked categories ask the journey source whether the lock is premium-related; only
            // then is the upgrade flow offered.
            var isPremiumBlocked = await _journeySource.CheckPremiumBlockedCategory(PopupService, category);
            if (isPremiumBlocked)
            {
                await MakeProAction();
            }
            return;
        }

        await NavigateToMapPage(category, true);
    }

    private async Task WhatAreMapsAction()
    {
        try
        {
            // The translated text holds literal backslash-n pairs, and these are turned into real
            // line breaks for the popup.
            var wawb = new PopupParameters
            {
                Title = Translate.Text("WhatAreMaps"),
                Message = Translate.Text("WhatAreMapsDetail").Replace("\\n", Environment.NewLine)
            };
            await PopupService.Show(new InformationPopup(wawb));
        }
        catch (Exception e)
        {
            // Popup errors are reported and logged but not rethrown, because this runs from an
            // async void command.
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error("Error in WhatAreMapsAction: " + e.Message);
        }
    }
    
    private async Task LoadCategories(bool reload = false)
    {
        var categories = await _categorySource.GetCategories(reload);
        // Falls back to the locally stored user when none is loaded yet, because the status
        // calculation needs it.
        User ??= GetUserLocal();
        
        categories = _journeySource.CalculateStatusJourney(categories, BalanceRelationship, User);
        // A null result keeps the current Categories and CategoryToReinforce unchanged.
        if (categories is null) return;
        
        Categories = new ObservableCollection<CategoryModel>(categories);
        // Picks the first category whose Id equals the couple's CategoryToReinforce.
        CategoryToReinforce = Categories
            .FindFirst(x =>
                x.Id == User?.CoupleDetail?.CategoryToReinforce);
    }

    private async Task CalculateAndReloadBalanceRelationship(bool loadBalanceRelationship = false,
        bool showDialog = false)
    {
        // After the inherited recalculation, the status check and a fresh category load run
        // against the new balance. The two events then let other views that show user or card data
        // refresh too.
        await CalculateAndReloadBalanceRelationship(_journeySource, _notificationSource, loadBalanceRelationship, showDialog);
        await CheckJourneyUserStatus();
        await LoadCategories(true);
        EventAggregator.GetEvent<ReloadUsEvent>().Publish();
        EventAggregator.GetEvent<ReloadCardEvent>().Publish();
    }

    private async Task CheckJourneyUserStatus()
    {
        // Only couples who are not dating go on to the dialog logic; anyone else, or missing data,
        // leaves at once.
        if (BalanceRelationship is null || User is null) return;
        if (User.IsCoupleDating || !User.IsCouple) return;
            
        string? paramIdentifier = null;
        // The checks below run in order, so a later match replaces an earlier identifier: a quiz
        // is offered when available, and a missing CoupleQuizzes list otherwise gives the
        // pending-partner dialog.
        if (BalanceRelationship.IqAvailable)
        {
            paramIdentifier = "journey_make_quiz";
        }

        if (!BalanceRelationship.IqAvailable && !User.IsCouple)
        {
            paramIdentifier = "link_couple";
        }
            
        if (!BalanceRelationship.IqAvailable && User.IsCouple && BalanceRelationship.CoupleQuizzes is null)
        {
            paramIdentifier = "notify_pending_couple";
        }

        if (paramIdentifier is null) return;
        var dialogModel = await _mainPageSource.GetMainDialogsAndDisplayByPageIdentifier(PopupService, paramIdentifier, User);
            
        LocalEnv.Instance.Log.Info("Dialog page: " + dialogModel?.ScreenName);
        // With no dialog model returned, the user is sent to the first tab instead of staying on
        // this page.
        if (dialogModel is null)
        {
            _tabbedPageService.ChangeTab(0);
            return;
        }
        // The returned ScreenName picks a follow-up; names other than the two handled cases do
        // nothing.
        if (string.IsNullOrEmpty(dialogModel.ScreenName)) return;
            
        switch (dialogModel.ScreenName)
        {
            case nameof(PageNamesEnum.BalanceRelationshipPage):
                await GoToBalanceRelationshipAction();
                break;
            case nameof(PageNamesEnum.LinkPartnerPage):
                CanCalculateStatusJourney = false;
                await NavigateTo(PageNamesEnum.LinkPartnerPage.ToString());
                break;
        }
    }

    private async Task GoToBalanceRelationshipAction()
    {
        // When the journey source reports the user was sent to take the quiz, the check is
        // suppressed for the next appearance; otherwise the status is checked again.
        var goMakeIq = await _journeySource.GoToBalanceRelationship(this, PopupService, NavigationService, BalanceRelationship, User);
        if (goMakeIq)
        {
            CanCalculateStatusJourney = false;
            return;
        }

        await CheckJourneyUserStatus();
    }
}
