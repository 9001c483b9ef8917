/*
 * Lists the activity's options plus an extra "customize" entry with Id -1, and lets the user pick
 * one. When sending, an ordinary option is posted as selected_option with its id. The -1 entry is
 * posted as custom_option with the typed Answer, and a blank Answer shows an information popup
 * instead. After a successful send the activity is marked answered and the page closes.
 */
using System.Runtime.CompilerServices;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Libraries.Extensions;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.Firebase;
using velvivan.Models;
using velvivan.Models.Activities;
using velvivan.Models.Dialogs;
using velvivan.Models.User;
using velvivan.Models.UserActivity;
using velvivan.Views.Dialogs;

namespace velvivan.ViewModels.ActivityPremium;

public class ActivitySelectRandomOrCreateCustomOptionPageViewModel : ActivityPremiumViewModelBase
{
    /// <summary>
    /// Filled by SetCustomOption with the activity's options, including the appended Id -1 entry.
    /// </summary>
    private RangeObservableCollection<OptionsModel> _optionsList = [];
    private OptionsModel _optionSelected;
    private bool _isSelectedOption;
    private string _answer;

    #region response binding

    public OptionsModel OptionSelected
    {
        get => _optionSelected;
        set
        {
            if (Equals(_optionSelected, value)) return;
            _optionSelected = value;
            OnPropertyChanged();
        }
    }
    
    public RangeObservableCollection<OptionsModel> OptionsList
    {
        get => _optionsList;
        set
        {
            if (Equals(_optionsList, value)) return;
            _optionsList = value;
            OnPropertyChanged();
        }
    }

    public bool IsSelectedOption
    {
        get => _isSelectedOption;
        set
        {
            if (_isSelectedOption == value) return;
            _isSelectedOption = value;
            OnPropertyChanged();
        }
    }
    
    public string Answer
    {
        get => _answer;
        set
        {
            if (string.Equals(_answer, value, StringComparison.Ordinal)) return;
            _answer = value;
            OnPropertyChanged();
        }
    }
    
    public DelegateCommand SendActivityCommand { get; }
    public DelegateCommand<OptionsModel> SelectedOptionCommand { get; }
    
    #endregion
    
    public ActivitySelectRandomOrCreateCustomOptionPageViewModel(INavigationService navigationService, 
        IEventAggregator eventAggregator,
        IPopupService popupService,
        IUserSource userSource,
        IFirebaseAnalyticsService firebaseAnalyticsService,
        IUserActivitySource userActivitySource) 
        : base(navigationService, eventAggregator, popupService, userSource, firebaseAnalyticsService, userActivitySource)
    {
        SendActivityCommand = new DelegateCommand(SendActivityAction);
        SelectedOptionCommand = new DelegateCommand<OptionsModel>(SelectedOptionAction);
    }
    
    /// <summary>
    /// Only a new navigation loads, so returning with Back does not append the Id -1 entry a second
    /// time.
    /// </summary>
    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        switch (parameters.GetNavigationMode())
        {
            case NavigationMode.Back:
                break;
            case NavigationMode.New:
                await RunSafe(LoadPage(parameters));
                break;
        }
    }
    
    private async Task LoadPage(INavigationParameters parameters)
    {
        await InitializeUserActivity(parameters);
        if (UserActivity?.Activity == null)
        {
            await GoBack(false, true);
            return;
        }
        
        SetCustomOption();
    }
    
    /// <summary>
    /// Stores the chosen option and sets the Selected flag on exactly the matching entry in
    /// OptionsList.
    /// </summary>
    private void SelectedOptionAction(OptionsModel optionSelected)
    {
        if (optionSelected?.Id == null || OptionsList == null) return;
        OptionSelected = optionSelected;
        foreach (var option in OptionsList) option.Selected = option.Id == optionSelected.Id;
        IsSelectedOption = true;
    }
    
    private async void SendActivityAction()
    {
        // Sending needs a signed-in user and a prior selection.
        if (User == null || !IsSelectedOption) return;
        await SendToBack();
    }
    
    private async Task SendToBack()
    {
        // Returns without feedback while IsBusy is set or when there is no connection.
        if (IsBusy || OptionSelected == null) return;
        
        if (!IsConnectionInternet()) return;
        
        var dataToSend = new Dictionary<string, object>();
        var dataAnswer = new Dictionary<string, object>();
        // Id -1 marks the custom entry added in SetCustomOption; any other id is a real option.
        if (OptionSelected.Id == -1)
        {
            if (!CheckIfUserResponded())
            {
                await PopupService.Show(new InformationPopup(new PopupParameters
                {
                    Title = Translate.Text("Information"),
                    Message = Translate.Text("CannotSendActivity"),
                    ButtonText = Translate.Text("Ok"),
                    CenterContent = true
                }));
                return;
            }
            
            // The typed text is sent as entered; only the blank check in CheckIfUserResponded
            // applies.
            dataAnswer.Add("custom_option", Answer);
        }
        else
        {
            dataAnswer.Add("selected_option", OptionSelected.Id);
        }

        dataToSend.Add("answer", dataAnswer);
        
        if (await SendActivityToBack(dataToSend))
        {
            IsAnswer = true;
            await CloseAction();
        }
    }
    
    private void SetCustomOption()
    {
        if (UserActivity?.Activity?.Options == null) return;
        // Appends to the activity's own Options list, so the Id -1 entry stays part of
        // UserActivity.Activity.Options as well as OptionsList.
        UserActivity.Activity.Options.Add(new OptionsModel
        {
            Id = -1,
            OptionText = Translate.Text("YouCustomizeOption"),
            Selected = false
        });
        
        OptionsList.ReplaceRange(UserActivity.Activity.Options);
    }
    
    private bool CheckIfUserResponded()
    {
        // Null, empty or whitespace-only text counts as no answer; for example, "  " blocks the
        // send.
        return !string.IsNullOrWhiteSpace(Answer);
    }
}
