/*
 * Lets the user pick between Spanish and English and applies the choice. On first navigation it
 * marks the current language, taken from User.Language or else the two-letter name of the user's
 * culture, and then clears any pending change. Choosing a language sets exactly one flag and
 * records the choice as pending, unless it is already the user's language. Saving asks the user
 * source to change the language, then invalidates the cache of each content source held here and
 * resets navigation to the main page with the user that was returned.
 */
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models.Cards;
using velvivan.Models.Categories;
using velvivan.Models.Posts;
using velvivan.Models.Quiz.InitialQuiz;
using velvivan.Models.Quiz.UserQuiz;
using velvivan.Models.Dialogs;
using velvivan.Models.User;
using velvivan.Models.UserActivity;
using velvivan.Models.UserMaps;
using velvivan.Models.Walkthrough;
using velvivan.Utils;
using System;
using System.Threading.Tasks;

namespace velvivan.ViewModels.Me;

public class SelectLanguagePageViewModel : ViewModelBase
{
    /// <summary>
    /// Only these two codes are handled; any other value is shown as English.
    /// </summary>
    private const string Es = "es";
    private const string En = "en";
    private readonly ICardSources _cardSources;
    private readonly ICategorySource _categorySource;
    private readonly IInitialQuizSource _initialQuizSource;
    private readonly IMainDialogSource _mainDialogSource;
    private readonly IUserSource _userSource;
    private readonly IPostSources _postSources;
    private readonly IPostsSources _postsSources;
    private readonly IUserActivitiesSource _userActivitiesSource;
    private readonly IUserActivitySource _userActivitySource;
    private readonly IUserAnswerSource _userAnswerCacheSource;
    private readonly IUserMapSource _userMapSource;
    private readonly IUserMapsSource _userMapsSource;
    private readonly IWalkthroughSource _walkthroughSource;

    public bool SelectedEn
    {
        get;
        set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(SelectedEn));
        }
    }

    public bool SelectedEs
    {
        get;
        set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(SelectedEs));
        }
    }

    public string? NewSelectedLanguage
    {
        get;
        set
        {
            if (string.Equals(field, value, StringComparison.Ordinal)) return;
            field = value;
            OnPropertyChanged(nameof(NewSelectedLanguage));
        }
    }

    public DelegateCommand SaveSelectedLanguageCommand
    {
        get;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged(nameof(SaveSelectedLanguageCommand));
        }
    }

    public DelegateCommand<string?> ChooseLanguageCommand
    {
        get;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged(nameof(ChooseLanguageCommand));
        }
    }

    public SelectLanguagePageViewModel(INavigationService navigationService, IEventAggregator eventAggregator,
        IPopupService popupService, IUserSource userSource, ICardSources cardSources,
        ICategorySource categorySource, IInitialQuizSource initialQuizSource,
        IMainDialogSource mainDialogSource, IPostSources postSources,
        IPostsSources postsSources, IUserActivitiesSource userActivitiesSource,
        IUserActivitySource userActivitySource, IUserAnswerSource userAnswerSource,
        IUserMapSource userMapSource, IUserMapsSource userMapsSource, IWalkthroughSource walkthroughSource)
        : base(navigationService, eventAggregator, popupService, userSource)
    {
        _userSource = userSource;
        _cardSources = cardSources;
        _categorySource = categorySource;
        _initialQuizSource = initialQuizSource;
        _mainDialogSource = mainDialogSource;
        _postSources = postSources;
        _postsSources = postsSources;
        _userActivitiesSource = userActivitiesSource;
        _userActivitySource = userActivitySource;
        _userAnswerCacheSource = userAnswerSource;
        _userMapSource = userMapSource;
        _userMapsSource = userMapsSource;
        _walkthroughSource = walkthroughSource;
        
        ChooseLanguageCommand = new DelegateCommand<string?>(ChooseLanguageAction);
        SaveSelectedLanguageCommand = new DelegateCommand(async () =>
            await RunSafe(SaveSelectedLanguageAction(), true));
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
    }

    public override void OnNavigatedTo(INavigationParameters parameters)
    {
        // Runs only on a new navigation, so a pending choice survives returning to this page.
        if (parameters.GetNavigationMode() == NavigationMode.New) LoadPage();
    }

    private void LoadPage()
    {
        // If User.Language is null, the culture's two-letter name is used only to decide which
        // flag is shown.
        var language = User?.Language ?? User?.LanguageCulture.TwoLetterISOLanguageName;
        ChooseLanguageAction(language);
        // Clearing after the call means nothing is pending when the page opens. For example, with
        // Language null and culture "es", ChooseLanguageAction leaves "es" pending, and this line
        // clears it.
        NewSelectedLanguage = "";
    }

    private void ChooseLanguageAction(string? language)
    {
        // Both flags are reset first so that exactly one is true afterwards.
        SelectedEs = false;
        SelectedEn = false;

        // Anything other than "es", including null or "fr", selects English.
        if (language == Es)
        {
            SelectedEs = true;
            NewSelectedLanguage = Es;
        }
        else
        {
            SelectedEn = true;
            NewSelectedLanguage = En;
        }

        // Picking the language the user already has clears the pending value, so saving then does
        // nothing.
        if (language == User?.Language) NewSelectedLanguage = "";
    }

    private async Task SaveSelectedLanguageAction()
    {
        // Skips the request when nothing is pending or when the pending value matches the current
        // language.
        if (string.IsNullOrEmpty(NewSelectedLanguage) || NewSelectedLanguage == User?.Language) return;

        var userModel = await _userSource.ChangeLanguage(NewSelectedLanguage);
        // A null result is treated as a failed change: an alert is shown and every cache is left
        // as it was.
        if (userModel == null)
        {
            await DisplayAlertPopup();
            return;
        }

        // All twelve content caches are invalidated only after ChangeLanguage has returned a user,
        // so data cached under the old language is not kept.
        _cardSources.InvalidateCache();
        _categorySource.InvalidateCache();
        _initialQuizSource.InvalidateCache();
        _mainDialogSource.InvalidateCache();
        _postSources.InvalidateCache();
        _postsSources.InvalidateCache();
        _userActivitiesSource.InvalidateCache();
        _userActivitySource.InvalidateCache();
        _userAnswerCacheSource.InvalidateCache();
        _userMapSource.InvalidateCache();
        _userMapsSource.InvalidateCache();
        _walkthroughSource.InvalidateCache();

        // The absolute path beginning with "/" resets the navigation stack to MainPage and passes
        // the updated user under "User".
        await NavigationService.NavigateAsync("/NavigationPage/MainPage",
            new NavigationParameters { { "User", userModel } });
    }
}
