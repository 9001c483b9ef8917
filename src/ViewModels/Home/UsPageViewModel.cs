/*
 * Drives the couple tab: it loads the relationship balance and then the category list whose
 * journey status depends on it, and it marks the user's category to reinforce. Loading runs on
 * appearance while no balance is loaded, and again on a ReloadUsEvent or a back navigation that
 * carries an Action parameter. After a recalculation the categories are reloaded and
 * ReloadJourneyEvent and ReloadCardEvent are published so other views refresh too. Commands change
 * the partner avatar, navigate to related pages, and open categories, where non-premium users
 * reach only their reinforce category.
 */
using System.Collections.ObjectModel;
using DryIoc.ImTools;
using Microsoft.Maui.Devices;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Events;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.TabbedPages;
using velvivan.Models.Categories;
using velvivan.Models.Notification;
using velvivan.Models.User;
using velvivan.Utils;
using velvivan.ViewModels.Home.Journey;
using velvivan.ViewModels.Home.Main;

namespace velvivan.ViewModels.Home;

public class UsPageViewModel : ViewModelBase
{
    #region --Attributes--
    private readonly ICategorySource _categorySource;
    private readonly ICoupleSource _coupleSource;
    private readonly IJourneySource _journeySource;
    private readonly IMainPageSource _mainPageSource;
    private readonly INotificationSource _notificationSource;
    private readonly ITabbedPageService _tabbedPageService;
    
    /// <summary>
    /// Set in LoadCategories to the loaded category whose Id matches the user's couple detail
    /// reinforce id; it stays null when none matches.
    /// </summary>
    private CategoryModel? categoryToReinforce;
    #endregion

    #region -- Bindable properties--

    /// <summary>
    /// Starts as an empty collection so the view never binds to null before the first load.
    /// </summary>
    private ObservableCollection<CategoryModel> categories = [];

    /// <summary>
    /// To get the category to reinforce
    /// </summary>
    public CategoryModel? CategoryToReinforce
    {
        get => categoryToReinforce;
        set
        {
            if (Equals(categoryToReinforce, value))
                return;
            
            categoryToReinforce = value;
            OnPropertyChanged();
        }
    }

    public ObservableCollection<CategoryModel> Categories
    {
        get => categories;
        set
        {
            if (Equals(categories, value))
                return;
            
            categories = value;
            OnPropertyChanged();
        }
    }
    
    private DelegateCommand? balanceRelationshipButtonCommand;

    /// <summary>
    /// To open the balance relationship
    /// </summary>
    public DelegateCommand? BalanceRelationshipButtonCommand
    {
        get => balanceRelationshipButtonCommand;
        set
        {
            if (Equals(balanceRelationshipButtonCommand, value))
                return;

            balanceRelationshipButtonCommand = value;
            OnPropertyChanged();
        }
    }

    private DelegateCommand? changePartnerAvatarCommand;

    /// <summary>
    /// To change the partner avatar
    /// </summary>
    public DelegateCommand? ChangePartnerAvatarCommand
    {
        get => changePartnerAvatarCommand;
        set
        {
            if (Equals(changePartnerAvatarCommand, value))
                return;

            changePartnerAvatarCommand = value;
            OnPropertyChanged();
        }
    }

    private DelegateCommand? coupleDetailsPageCommand;

    /// <summary>
    /// To go at the Couple Details Page
    /// </summary>
    public DelegateCommand? CoupleDetailsPageCommand
    {
        get => coupleDetailsPageCommand;
        set
        {
            if (Equals(coupleDetailsPageCommand, value))
                return;

            coupleDetailsPageCommand = value;
            OnPropertyChanged();
        }
    }

    private DelegateCommand? goToBalanceRelationshipCommand;

    /// <summary>
    /// To go at Balance Relationship
    /// </summary>
    public DelegateCommand? GoToBalanceRelationshipCommand
    {
        get => goToBalanceRelationshipCommand;
        set
        {
            if (Equals(goToBalanceRelationshipCommand, value))
                return;

            goToBalanceRelationshipCommand = value;
            OnPropertyChanged();
        }
    }

    private DelegateCommand? goToStableCommand;

    /// <summary>
    /// To go at the Stable page
    /// </summary>
    public DelegateCommand? GoToStableCommand
    {
        get => goToStableCommand;
        set
        {
            if (Equals(goToStableCommand, value))
                return;

            goToStableCommand = value;
            OnPropertyChanged();
        }
    }

    private DelegateCommand? linkPartnerCommand;

    /// <summary>
    /// To link the partner
    /// </summary>
    public DelegateCommand? LinkPartnerCommand
    {
        get => linkPartnerCommand;
        set
        {
            if (Equals(linkPartnerCommand, value))
                return;

            linkPartnerCommand = value;
            OnPropertyChanged();
        }
    }

    private DelegateCommand? whatAreMapsCommand;

    /// <summary>
    /// To show the information about the maps
    /// </summary>
    public DelegateCommand? WhatAreMapsCommand
    {
        get => whatAreMapsCommand;
        set
        {
            if (Equals(whatAreMapsCommand, value))
                return;

            whatAreMapsCommand = value;
            OnPropertyChanged();
        }
    }
    
    private DelegateCommand<CategoryModel>? selectCategoryParamCommand;
    
    /// <summary>
    /// To open the map and set that the motive is next
    /// </summary>
    public DelegateCommand<CategoryModel>? SelectCategoryParamCommand
    {
        get => selectCategoryParamCommand;
        set
        {
            if (Equals(selectCategoryParamCommand, value))
                return;

            selectCategoryParamCommand = value;
            OnPropertyChanged();
        }
    }

    #endregion

    #region -- Constructor --

    public UsPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IPopupService popupService, IUserSource userSource, ICategorySource categorySource, ICoupleSource coupleSource, IJourneySource journeySource, IMainPageSource mainPageSource, INotificationSource notificationSource, ITabbedPageService tabbedPageService) : base(navigationService, eventAggregator, popupService, userSource)
    {
        _categorySource = categorySource;
        _coupleSource = coupleSource;
        _journeySource = journeySource;
        _mainPageSource = mainPageSource;
        _notificationSource = notificationSource;
        _tabbedPageService = tabbedPageService;

        BalanceRelationshipButtonCommand = new DelegateCommand(async () => await BalanceRelationshipButtonAction());
        ChangePartnerAvatarCommand = new DelegateCommand(async () => await ChangePartnerAvatarAction());
        CoupleDetailsPageCommand = new DelegateCommand(async () => await CoupleDetailsPageAction());
        GoToBalanceRelationshipCommand = new DelegateCommand(async () => await GoToBalanceRelationshipAction());
        GoToStableCommand = new DelegateCommand(async () => await GoToStableAction());
        LinkPartnerCommand = new DelegateCommand(async () => await LinkPartnerAction());
        WhatAreMapsCommand = new DelegateCommand(async () => await WhatAreMapsAction());
        SelectCategoryParamCommand = new DelegateCommand<CategoryModel>(async x => await SelectCategoryAction(x));

        // Any publisher of ReloadUsEvent makes this page fetch fresh data (reload true) for both
        // the balance and the categories.
        EventAggregator.GetEvent<ReloadUsEvent>().Subscribe(async () => await RunSafe(LoadPage(true)));
    }

    #endregion

    #region -- Over methods --
    public override async void OnAppearing()
    {
        base.OnAppearing();

        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
        
        // A loaded balance relationship means the page already has data, so later appearances only
        // reapply the status bar style.
        if (BalanceRelationship != null) return;

        await RunSafe(LoadPage());
    }

    /// <summary>
    /// Only back navigation triggers a reload, and only when the returning page sets an Action
    /// parameter; new navigation and any other mode do nothing.
    /// </summary>
    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        switch (parameters.GetNavigationMode())
        {
            case Prism.Navigation.NavigationMode.Back: 
                await ReloadPage(parameters);
                break;
            case Prism.Navigation.NavigationMode.New: 
                break;
        }
    }
    #endregion

    #region -- Private helpers --
    /// <summary>
    /// To load page
    /// </summary>
    /// <param name="reload">If you are going to reload the page</param>
    private async Task LoadPage(bool reload = false)
    {
        // The balance must load first because LoadCategories passes BalanceRelationship into the
        // journey status calculation.
        await LoadBalanceRelationship(_journeySource, reload);
        await LoadCategories(reload);
    }
    
    /// <summary>
    /// To Reload the page
    /// </summary>
    /// <param name="parameters">List of nav parameters</param>
    private async Task ReloadPage(INavigationParameters parameters)
    {
        if (!parameters.ContainsKey("Action")) 
            return;
        
        // "ReloadBalanceRelationship" recalculates and shows the dialog; "ReloadUser" recalculates
        // silently; any other value is ignored.
        var action = parameters.GetValue<string>("Action");
        switch (action)
        {
            case "ReloadBalanceRelationship":
                await CalculateAndReloadBalanceRelationship(showDialog: true);
                break;
            case "ReloadUser":
                await CalculateAndReloadBalanceRelationship();
                break;
        }
    }
    
    /// <summary>
    /// To load the categories
    /// </summary>
    /// <param name="reload">If you are going to reload the data</param>
    private async Task LoadCategories(bool reload = false)
    {
        var categories = await _categorySource.GetCategories(reload);
        // A user already in memory is kept; the local copy is read only when User is null.
        User ??= GetUserLocal();
        categories = _journeySource.CalculateStatusJourney(categories, BalanceRelationship, User);
        
        // If the journey calculation yields null, the previous Categories and CategoryToReinforce
        // stay as they were.
        if (categories == null) 
            return;
        
        Categories = new ObservableCollection<CategoryModel>(categories);
        // FindFirst returns the first match or null, so a user without a couple detail or
        // reinforce id leaves no category highlighted unless some Id matches that missing value.
        CategoryToReinforce = Categories.FindFirst(x => x.Id == User?.CoupleDetail?.CategoryToReinforce);
    }
    
    /// <summary>
    /// To open the balance relationship 
    /// </summary>
    private async Task BalanceRelationshipButtonAction()
    {
        // Premium users are sent to tab 1; non-premium users open their reinforce category through
        // the same gate as a tapped category, and nothing happens if there is none.
        if (User == null) return;
        
        if (User.IsPremium)
        {
            _tabbedPageService.ChangeTab(1);
            return;
        }

        if (CategoryToReinforce == null) return;
        await SelectCategoryAction(CategoryToReinforce);
    }
    
    /// <summary>
    /// To go at the page with the user details about the couple
    /// </summary>
    private async Task CoupleDetailsPageAction()
    {
        await NavigationService.NavigateAsync("CoupleDetailsPage");
    }

    /// <summary>
    /// To change the partner avatar
    /// </summary>
    private async Task ChangePartnerAvatarAction()
    {
        // The pattern fails for a null user as well as for one without a partner, so both get the
        // alert before any picker opens.
        if (User is not { IsCouple: true })
        {
            await DisplayAlertPopup("", "Necesitas tener una pareja para cambiar el avatar");
            return;
        }
        
        var photo = await _mainPageSource.SelectedPhoto(PopupService);
        if (photo == null) 
            return;
        
        // The upload runs inside RunSafe so that failures in the request or the refresh that
        // follows go through the base error handling.
        await RunSafe(LoadPartnerAvatarAction(photo));
    }
    
    /// <summary>
    /// To change the partner avatar
    /// </summary>
    /// <param name="photo">The photo in base 64</param>
    private async Task LoadPartnerAvatarAction(string photo)
    {
        if (User?.Couple == null)
            return;
        
        // Couple is a nullable value checked just above, so Value is present here.
        var request = await _coupleSource.UpdatePartnerAvatar(photo, User.Couple.Value);
        if (!request)
            return;

        // The user is refreshed before recalculating, so the new partner avatar and related data
        // reach the balance and category reload.
        User = await UpdateUser();
        
        await CalculateAndReloadBalanceRelationship();
    }
    
    /// <summary>
    /// To go at field balance relationship
    /// </summary>
    private async Task GoToBalanceRelationshipAction()
    {
        // The journey source decides what to show from the current balance and user, using this
        // view model and the popup and navigation services passed in.
        await _journeySource.GoToBalanceRelationship(this, PopupService, NavigationService, BalanceRelationship, User);
    }
    
    /// <summary>
    /// Calculate the relationship status, if season will reload params
    /// </summary>
    /// <param name="loadBalanceRelationship">If you need the more information's</param>
    /// <param name="showDialog">If you need see the dialog</param>
    private async Task CalculateAndReloadBalanceRelationship(bool loadBalanceRelationship = false, bool showDialog = false)
    {
        // The base overload recalculates the balance; the categories are then reloaded with fresh
        // data so their statuses match it, and only after that are the other views told to reload.
        await CalculateAndReloadBalanceRelationship(_journeySource, _notificationSource, loadBalanceRelationship,
            showDialog);
        await LoadCategories(true);
        EventAggregator.GetEvent<ReloadJourneyEvent>().Publish();
        EventAggregator.GetEvent<ReloadCardEvent>().Publish();
    }
    
    /// <summary>
    /// To go into Stable page
    /// </summary>
    private async Task GoToStableAction()
    {
        await NavigationService.NavigateAsync("PassStablePage");
    }

    /// <summary>
    /// To linked the partner 
    /// </summary>
    private async Task LinkPartnerAction()
    {
        await NavigationService.NavigateAsync("LinkPartnerPage");
    }
    
    /// <summary>
    /// To show the information about the maps
    /// </summary>
    private async Task WhatAreMapsAction()
    {
        await _journeySource.JourneyInformation(PopupService);
    }
    
    /// <summary>
    /// To selected the category
    /// </summary>
    /// <param name="categoryModel">List item</param>
    private async Task SelectCategoryAction(CategoryModel categoryModel)
    {
        // For a non-premium user the category's Available flag is overwritten: only the reinforce
        // category is available. Example: with reinforce id 3, tapping category 5 sets Available
        // false and leads to the premium check. Premium users keep the flag the category already
        // has, and a null user skips the override.
        if (User is { IsPremium: false })
            categoryModel.Available = User?.CoupleDetail?.CategoryToReinforce == categoryModel.Id;
        
        if (categoryModel == null || !categoryModel.Available)
        {
            // The journey source shows the blocked-category prompt; a true result starts the base
            // MakeProAction purchase flow, and in either case the map is not opened.
            var request = await _journeySource.CheckPremiumBlockedCategory(PopupService, categoryModel);
            if (request)
                await MakeProAction();
            return;
        }
        
        // Available categories open the map page for that category.
        await NavigateToMapPage(categoryModel, true);
    }
    #endregion
}
