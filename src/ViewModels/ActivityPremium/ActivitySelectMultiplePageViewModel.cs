/*
 * Lets the user pick up to three options from the single list in UserActivity.Activity.Options,
 * and shows an information popup when a fourth is attempted. Each toggle recomputes EnableButton
 * from the current selection count. The send command stores the selected options and opens the
 * preview page. Returning with a "Send" parameter posts the stored option ids and closes the page
 * on success.
 */
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.Firebase;
using velvivan.Models.Activities;
using velvivan.Models.Dialogs;
using velvivan.Models.User;
using velvivan.Models.UserActivity;
using velvivan.Views.ActivityPremium;
using velvivan.Views.Dialogs;

namespace velvivan.ViewModels.ActivityPremium;

public class ActivitySelectMultiplePageViewModel : ActivityPremiumViewModelBase
{
    #region -- Attributes --
    /// <summary>
    /// Selection cap; it is also inserted into the translated popup message through string.Format.
    /// </summary>
    private const int MaxSelectedOptions = 3;
    /// <summary>
    /// Prevents a second information popup from opening while one is still shown.
    /// </summary>
    private bool mIsDialogOpen;
    /// <summary>
    /// Snapshot taken when the preview opens; SendToBack posts this list, not the live selection.
    /// </summary>
    private List<OptionsModel> mOptionsSelected = new();
    
    private DelegateCommand mSendActivityCommand;
    private DelegateCommand<OptionsModel> mSelectedOptionCommand;
    #endregion
    
    #region -- Properties --
    private bool IsDialogOpen
    {
        get => mIsDialogOpen;
        set 
        {
            if (mIsDialogOpen == value)
            {
                return;
            }
            mIsDialogOpen = value;
            OnPropertyChanged();
        }
    }
    
    private List<OptionsModel> OptionsSelected
    {
        get => mOptionsSelected;
        set
        {
            if (Equals(mOptionsSelected, value))
            {
                return;
            }
            mOptionsSelected = value;
            OnPropertyChanged();
        }
    }

    public DelegateCommand SendActivityCommand
    {
        get => mSendActivityCommand;
        set
        {
            if (Equals(mSendActivityCommand, value))
            {
                return;
            }
            mSendActivityCommand = value;
            OnPropertyChanged();
        }
    }

    public DelegateCommand<OptionsModel> SelectedOptionCommand
    {
        get => mSelectedOptionCommand;
        set
        {
            if (Equals(mSelectedOptionCommand, value))
            {
                return;
            }
            mSelectedOptionCommand = value;
            OnPropertyChanged();
        }
    }
    #endregion

    public ActivitySelectMultiplePageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IPopupService popupService, IUserSource userSource, IFirebaseAnalyticsService firebaseAnalyticsService, IUserActivitySource userActivitySource) : base(navigationService, eventAggregator, popupService, userSource, firebaseAnalyticsService, userActivitySource)
    {
        SelectedOptionCommand = new DelegateCommand<OptionsModel>(async (x) => await SelectedOptionAction(x));
        SendActivityCommand = new DelegateCommand(async () => await ShowBeforeSendActivity());
    }

    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        switch (parameters.GetNavigationMode())
        {
            case NavigationMode.Back:
                // Only a back navigation that carries the "Send" key posts the stored selection.
                if (parameters.ContainsKey("Send"))
                {
                    await RunSafe(SendToBack(OptionsSelected));
                }
                break;
            case NavigationMode.New:
                await RunSafe(LoadPage(parameters));
                break;
        }
    }

    private async Task LoadPage(INavigationParameters parameters)
    {
        // Only loads the activity; the options shown come straight from
        // UserActivity.Activity.Options.
        await InitializeUserActivity(parameters);
    }
    
    
    /// <summary>
    /// Maneja la selección de una opción del usuario
    /// Verifica que no se excedan el número máximo de opciones seleccionadas 
    /// y muestra un mensaje de información en caso necesario
    /// </summary>
    private async Task SelectedOptionAction(OptionsModel optionSelected)
    {
        // Verificar si la opción es válida
        if (optionSelected == null || UserActivity?.Activity?.Options == null)
        {
            return;
        }

        // Obtener contador de opciones actualmente seleccionadas
        var selectedOptionsCount = GetOptionSelected().Count;

        // Buscar la opción específica en la lista de opciones disponibles
        var currentOption = UserActivity.Activity.Options.Find(x => x.Id == optionSelected.Id);
        if (currentOption == null)
        {
            return;
        }

        // Validar si se ha excedido el número máximo de selecciones permitidas
        if (selectedOptionsCount == MaxSelectedOptions)
        {
            // The count is taken before this toggle, so with three already selected only a
            // deselection goes through; tapping a fourth, unselected option changes nothing and
            // opens the popup.
            if (currentOption.Selected)
            {
                // Si ya está seleccionada, permitir deselección
                currentOption.Selected = !currentOption.Selected;
            }
            else
            {
                // Mostrar mensaje informativo si se intenta seleccionar más de lo permitido
                if (IsDialogOpen)
                {
                    // A tap while the popup is open is ignored instead of queuing another popup.
                    return;
                }
                IsDialogOpen = true;
                var parameterInfo = new PopupParameters
                {
                    Title = Libraries.i18n.Translate.Text("Information"),
                    Message = string.Format(Libraries.i18n.Translate.Text("YouCanOnlyMaximumOptions"), MaxSelectedOptions),
                    ButtonText = Libraries.i18n.Translate.Text("Ok")
                };
                await PopupService.Show(new InformationPopup(parameterInfo));
                // Reset only after the awaited popup returns, so the guard covers the whole time
                // the popup is shown.
                IsDialogOpen = false;
            }
        }
        else
        {
            // Seleccionar o deseleccionar la opción según estado actual
            currentOption.Selected = !currentOption.Selected;
        }

        // Actualizar estado de los botones según la cantidad de opciones seleccionadas
        EnableButton = GetOptionSelected().Count > 0;
    }
    
    private async Task ShowBeforeSendActivity()
    {
        OptionsSelected = GetOptionSelected();
        // Opens the same preview page as the categorized quiz, but without "IsGrouped", so the
        // list passed is flat.
        await NavigationService.NavigateAsync(nameof(ActivityMultipleCategorizedPreviewPage), new NavigationParameters{{"OptionsList", OptionsSelected}});
    }
    
    
    private async Task SendToBack(IEnumerable<OptionsModel> filterList)
    {
        if (IsBusy)
        {
            // When busy or offline it returns without sending and without changing any state.
            return;
        }
        if (!IsConnectionInternet())
        {
            return;
        }
        List<int> listSelected = new List<int>();
        foreach (var item in filterList)
        {
            // Null ids count as 0 and are dropped; options with ids 2, null and 9 send [2, 9]
            // under answer → selected_options.
            var value = item.Id ?? 0;
            if (value != 0)
            {
                listSelected.Add(value);
            }
        }
        var data = new Dictionary<string, object>{
            { "answer", new Dictionary<string, object> {
                    { "selected_options", listSelected }
                } }
        };
        // On failure the page stays open and IsAnswer is not set.
        if(!await SendActivityToBack(data))
        {
            return;
        }
        IsAnswer = true;
        await CloseAction();
    }

    private List<OptionsModel> GetOptionSelected()
    {
        // A missing link anywhere in the chain gives an empty list, so callers can read Count
        // without a null check.
        var list = UserActivity?.Activity?.Options?.FindAll(x => x.Selected);
        return list ?? new List<OptionsModel>();
    }
}
