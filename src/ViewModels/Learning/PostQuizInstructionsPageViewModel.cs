/*
 * Shows a quiz received on first navigation and, when the user chooses to start it, returns to the
 * previous page with an "Action" of "MakeQuiz" instead of opening the quiz itself. The quiz is
 * read only when the page is newly navigated to. Coming back to it leaves the quiz already held
 * unchanged. If the expected parameter is missing, the page leaves at once through GoBack.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models.Quiz.UserQuiz;
using velvivan.Models.User;
using velvivan.Utils;

namespace velvivan.ViewModels.Learning;

public class PostQuizInstructionsPageViewModel : ViewModelBase
{

    private QuizModel _quiz;

    private DelegateCommand _makeQuizCommand;
    #region -Properties-


    public QuizModel Quiz
    {
        get => _quiz;
        set => SetProperty(ref _quiz, value);
    }

    public DelegateCommand MakeQuizCommand
    {
        get => _makeQuizCommand;
        set => SetProperty(ref _makeQuizCommand, value);
    }
    #endregion
    public PostQuizInstructionsPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IPopupService popupService, IUserSource userSource) : base(navigationService, eventAggregator, popupService, userSource)
    {
        MakeQuizCommand = new DelegateCommand(async () => await MakeQuizAction());
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
    }

    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        var navigationMode = parameters.GetNavigationMode();
        switch (navigationMode)
        {
            case NavigationMode.New:
                await RunSafe(LoadPage(parameters));
                break;
            // Nothing is reloaded here, so the quiz set during the first load stays bound.
            case NavigationMode.Back:
                break;
        }
    }
    #region -Methods-

    private async Task LoadPage(INavigationParameters parameters)
    {
        // Without "ObjectForDialog" there is no quiz to show, so the page navigates away rather
        // than showing an empty screen.
        if (parameters.ContainsKey("ObjectForDialog"))
            Quiz = NavigationUtil.GetValueNavigation<QuizModel>("ObjectForDialog", parameters);
        else
            await GoBack(false, true);
    }



    private async Task MakeQuizAction()
    {
        // The page navigates back rather than forward, and this "Action" entry is the only result
        // it hands to the page below.
        await NavigationService.GoBackAsync(new NavigationParameters
        {
            { "Action","MakeQuiz" }
        });
    }
    #endregion
}
