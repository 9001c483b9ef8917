/*
 * Shows one walkthrough passed in navigation parameters and marks it read when closed.
 * OnNavigatedTo loads the model only on new navigation, and goes back with an error popup if the
 * model is missing. CloseCommand runs through RunSafe, so a second tap while closing is ignored;
 * it records the read for the current user while popping the page.
 */
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models.User;
using velvivan.Utils;
using WalkthroughModel = velvivan.Models.Walkthrough.WalkthroughModel;
using IWalkthroughSource = velvivan.Models.Walkthrough.IWalkthroughSource;
using velvivan.Libraries.Session;

namespace velvivan.ViewModels.Walkthrough;

public class WalkthroughPageViewModel : ViewModelBase
{
    #region Properties
    
    private readonly IWalkthroughSource _walkthroughSource;
    
    private WalkthroughModel _walkthrough;
    
    private DelegateCommand _closeCommand;

    #endregion
    
    public WalkthroughPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IPopupService popupService, IUserSource userSource, IWalkthroughSource walkthroughSource) :
        base(navigationService, eventAggregator, popupService, userSource)
    {
        _walkthroughSource = walkthroughSource;
        
        // Wrapped in RunSafe so its busy flag and loader cover the close, and exceptions are
        // tracked instead of escaping the async void lambda.
        CloseCommand = new DelegateCommand(async void () => await RunSafe(CloseAction()));
    }
    
    public WalkthroughModel Walkthrough
    {
        get => _walkthrough;
        set
        {
            if (Equals(_walkthrough, value)) return;
            _walkthrough = value;
            OnPropertyChanged(nameof(Walkthrough));
        }
    }
    
    public DelegateCommand CloseCommand
    {
        get => _closeCommand;
        set
        {
            if (Equals(_closeCommand, value)) return;
            _closeCommand = value;
            OnPropertyChanged(nameof(CloseCommand));
        }
    }

    #region Override
    
    public override void OnAppearing()
    {
        // base.OnAppearing refreshes User first, which CloseAction later needs.
        base.OnAppearing();
        
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
    }
    
    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        NavigationMode mode = parameters.GetNavigationMode();

        switch (mode)
        {
            // Returning from a pushed page keeps the walkthrough already loaded.
            case NavigationMode.Back:
                break;
            case NavigationMode.New:
                await RunSafe(LoadPage(parameters));
                break;
        }
    }
    
    #endregion
    
    private async Task LoadPage(INavigationParameters parameters)
    {
        try
        {
            if (!parameters.ContainsKey("Object"))
            {
                Crashes.TrackError(new Exception("No object in parameters for WalkthroughViewModel"));
                // GoBack(false) leaves displayError true, so the generic error popup shows before
                // the page pops.
                await GoBack(false);
                return;
            }

            Walkthrough = parameters.GetValue<WalkthroughModel>("Object");
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error($"Error in LoadPage: {e.Message}");
        }
    }
    
    private async Task CloseAction()
    {
        // Without a user or a loaded walkthrough the close does nothing, so the page stays open.
        if(User == null || Walkthrough == null) return;
        
        // MarkRead and the pop start together and neither waits for the other; no error popup is
        // shown on the way back.
        await Task.WhenAll(_walkthroughSource.MarkRead(Walkthrough.Id, User.Id), GoBack(false, false));
    }
}
