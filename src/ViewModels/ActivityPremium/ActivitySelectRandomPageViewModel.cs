/*
 * Loads a user activity and, when an option is picked, shows its title, image and detail in a
 * popup with a Send button. Confirming posts that option's id as selected_option; a successful
 * send marks the activity answered and closes the page. The selection is cleared after each popup,
 * so the same option can be picked again.
 */
using System.Runtime.CompilerServices;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.Firebase;
using velvivan.Models.Activities;
using velvivan.Models.Dialogs;
using velvivan.Models.User;
using velvivan.Models.UserActivity;
using velvivan.Views.Dialogs;

namespace velvivan.ViewModels.ActivityPremium;

public class ActivitySelectRandomPageViewModel : ActivityPremiumViewModelBase
{
    private OptionsModel _selectedOptionKamasutra;
    private DelegateCommand _optionKamasutraCommand;
    

    #region response binding

    public OptionsModel SelectedOptionKamasutra
    {
        get => _selectedOptionKamasutra;
        set
        {
            if (Equals(_selectedOptionKamasutra, value)) return;
            _selectedOptionKamasutra = value;
            OnPropertyChanged();
        }
    }
    
    public DelegateCommand OptionKamasutraCommand
    {
        get => _optionKamasutraCommand;
        set
        {
            if (Equals(_optionKamasutraCommand, value)) return;
            _optionKamasutraCommand = value;
            OnPropertyChanged();
        }
    }
    
    #endregion

    public ActivitySelectRandomPageViewModel(INavigationService navigationService, 
        IEventAggregator eventAggregator, 
        IPopupService popupService, 
        IUserSource userSource,
        IFirebaseAnalyticsService firebaseAnalyticsService,
        IUserActivitySource userActivitySource) 
        : base(navigationService, 
            eventAggregator, 
            popupService, 
            userSource,
            firebaseAnalyticsService,
            userActivitySource)
    {
        // The command reads SelectedOptionKamasutra, so the selection must be set before the
        // command runs.
        OptionKamasutraCommand = new DelegateCommand(async () => await OptionKamasutraAction());
    }
    
    /// <summary>
    /// Only a new navigation loads; any other mode, including Back, leaves the current state
    /// unchanged.
    /// </summary>
    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        switch (parameters.GetNavigationMode())
        {
            case NavigationMode.New:
                await RunSafe(LoadPage(parameters));
                break;
        }
    }
    
    private async Task LoadPage(INavigationParameters parameters)
    {
        await InitializeUserActivity(parameters);
    }
    
    private async Task OptionKamasutraAction()
    {
        if (SelectedOptionKamasutra == null) return;
        await DisplayDetailInformation();
        // Clearing the selection lets the same option be chosen again, because the setter ignores
        // assigning the value it already holds.
        SelectedOptionKamasutra = null;
    }
    
    private async Task DisplayDetailInformation()
    {
        if (SelectedOptionKamasutra == null) return;
        // The cast yields null when the popup returns no PopupResults, and in that case nothing is
        // sent.
        var rta = await PopupService.Show(new InformationPopup(new PopupParameters
        {
            Title = SelectedOptionKamasutra.OptionText,
            Image = SelectedOptionKamasutra.Image,
            Message = SelectedOptionKamasutra.OptionDetail,
            ButtonText = Translate.Text("Send"),
        })) as PopupResults;
        if (rta == null) return;
        // Only a result with Action set to true goes on to send the option.
        if (!rta.Action) return;
        var dataToSend = new Dictionary<string, object>
        {
            {
                "answer", new Dictionary<string, object>
                {
                    {"selected_option", SelectedOptionKamasutra.Id},
                }
            }
        };
            
        // On failure the page stays open. OptionKamasutraAction still clears the selection
        // afterwards, so the user must pick the option again to retry.
        if (await SendActivityToBack(dataToSend))
        {
            SelectedOptionKamasutra = null;
            IsAnswer = true;
            await CloseAction();
        }
    }
}
