/*
 * Collects cancellation and deletion reasons, then deletes the account. On first navigation it
 * fills the subscription list from subscription-type products and builds two fixed, translated
 * reason lists; in each, id 4 is Other. The delete command branches on PremiumState, which is set
 * from outside this class. Each branch checks its required selections, requires free text when
 * Other is chosen, and builds a dictionary keyed by the snake_case constants. A confirmation popup
 * then gates the delete call. IsDelete holds the result and decides whether the success popup and
 * the absolute navigation to the welcome page follow.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Session;
using velvivan.Models;
using velvivan.Models.Dialogs;
using velvivan.Models.Product;
using velvivan.Models.User;
using velvivan.Utils;
using velvivan.Views.Dialogs;

namespace velvivan.ViewModels.Me;

public class UnsubscribeFormPageViewModel : ViewModelBase
{
    private readonly IProductSource _productSource;
    private readonly IUserSource _userSource;

    /// <summary>
    /// Chooses which validation branch the delete command runs.
    /// </summary>
    private UnsubscribeOptionsEnum? _premiumState;
    /// <summary>
    /// Written only by DeleteAccount and read afterwards to decide whether the success flow runs.
    /// </summary>
    private bool _isDelete;
    private GenericModel _decideDeleteSelected;
    private GenericModel _decideUnsubscribeSelected;
    private GenericModel _subscriptionTypeSelected;
    private ObservableCollection<GenericModel> _decideDeleteOptions = new ObservableCollection<GenericModel>();
    private ObservableCollection<GenericModel> _decideUnsubscribeOptions = new ObservableCollection<GenericModel>();
    private ObservableCollection<GenericModel> _subscriptionTypes = new ObservableCollection<GenericModel>();
    private string _decideDeleteOther;
    private string _decideUnsubscribeOther;

    /// <summary>
    /// These are the keys of the form data sent to UnsubscribeFormAndDeleteAccount; their values
    /// carry the Id fields of the selected options.
    /// </summary>
    private const string ConstDecidedDeleteAccountType = "decided_delete_account_type";
    private const string ConstDecidedUnsubscribePremiumType = "decided_unsubscribe_premium_type";
    private const string ConstHadPremium = "had_premium";
    private const string ConstOnlyTrial = "only_trial";
    private const string ConstOtherReason = "other_reason";
    private const string ConstSubscriptionTypes = "subscription_types";

    public UnsubscribeOptionsEnum? PremiumState
    {
        get => _premiumState;
        set
        {
            if (Nullable.Equals(_premiumState, value))
            {
                return;
            }

            _premiumState = value;
            OnPropertyChanged(nameof(PremiumState));
        }
    }

    public bool IsDelete
    {
        get => _isDelete;
        set
        {
            if (_isDelete == value)
            {
                return;
            }

            _isDelete = value;
            OnPropertyChanged(nameof(IsDelete));
        }
    }

    public GenericModel DecideDeleteSelected
    {
        get => _decideDeleteSelected;
        set
        {
            if (Equals(_decideDeleteSelected, value))
            {
                return;
            }

            _decideDeleteSelected = value;
            OnPropertyChanged(nameof(DecideDeleteSelected));
        }
    }

    public GenericModel DecideUnsubscribeSelected
    {
        get => _decideUnsubscribeSelected;
        set
        {
            if (Equals(_decideUnsubscribeSelected, value))
            {
                return;
            }

            _decideUnsubscribeSelected = value;
            OnPropertyChanged(nameof(DecideUnsubscribeSelected));
        }
    }

    public GenericModel SubscriptionTypeSelected
    {
        get => _subscriptionTypeSelected;
        set
        {
            if (Equals(_subscriptionTypeSelected, value))
            {
                return;
            }

            _subscriptionTypeSelected = value;
            OnPropertyChanged(nameof(SubscriptionTypeSelected));
        }
    }

    public ObservableCollection<GenericModel> DecideDeleteOptions
    {
        get => _decideDeleteOptions;
        set
        {
            if (Equals(_decideDeleteOptions, value))
            {
                return;
            }

            _decideDeleteOptions = value;
            OnPropertyChanged(nameof(DecideDeleteOptions));
        }
    }

    public ObservableCollection<GenericModel> DecideUnsubscribeOptions
    {
        get => _decideUnsubscribeOptions;
        set
        {
            if (Equals(_decideUnsubscribeOptions, value))
            {
                return;
            }

            _decideUnsubscribeOptions = value;
            OnPropertyChanged(nameof(DecideUnsubscribeOptions));
        }
    }

    public ObservableCollection<GenericModel> SubscriptionTypes
    {
        get => _subscriptionTypes;
        set
        {
            if (Equals(_subscriptionTypes, value))
            {
                return;
            }

            _subscriptionTypes = value;
            OnPropertyChanged(nameof(SubscriptionTypes));
        }
    }

    public string DecideDeleteOther
    {
        get => _decideDeleteOther;
        set
        {
            if (string.Equals(_decideDeleteOther, value, StringComparison.Ordinal))
            {
                return;
            }

            _decideDeleteOther = value;
            OnPropertyChanged(nameof(DecideDeleteOther));
        }
    }

    public string DecideUnsubscribeOther
    {
        get => _decideUnsubscribeOther;
        set
        {
            if (string.Equals(_decideUnsubscribeOther, value, StringComparison.Ordinal))
            {
                return;
            }

            _decideUnsubscribeOther = value;
            OnPropertyChanged(nameof(DecideUnsubscribeOther));
        }
    }

    public DelegateCommand DeleteAccountCommand { get; }

    public UnsubscribeFormPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator,
        IPopupService popupService, IUserSource userSource, IProductSource productSource) : base(navigationService,
        eventAggregator, popupService, userSource)
    {
        _productSource = productSource;
        _userSource = userSource;
        DeleteAccountCommand = new DelegateCommand(async () => await DeleteAccountAction());
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
    }

    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        // Loads only on forward navigation, so coming back to this page keeps the lists and the
        // selections already made.
        if (parameters.GetNavigationMode() == NavigationMode.New)
        {
            await RunSafe(LoadPage());
        }
    }

    private async Task LoadPage()
    {
        // Products load first. An exception there propagates to RunSafe, and then neither reason
        // list is built.
        await LoadProducts();
        LoadDecideUnsubscribeOptions();
        LoadDecideDeleteOptions();
    }

    private async Task LoadProducts()
    {
        var products = await _productSource.Get();
        // Only subscription products are listed, each as an option whose Id is the product Id and
        // whose Value is its title. Items are appended to the existing collection rather than
        // replacing it.
        var subscriptions = products.ToList().Where(x => x.ProductType == ProductTypeEnum.Subscription);
        foreach (var product in subscriptions)
        {
            SubscriptionTypes.Add(new GenericModel { Id = product.Id, Value = product.Title });
        }
    }

    private void LoadDecideUnsubscribeOptions()
    {
        // The collection is replaced instead of refilled, so the setter raises a change
        // notification. Ids 0 to 3 are fixed reasons and 4 is Other, which the validators check by
        // number; reordering these entries changes what gets sent.
        DecideUnsubscribeOptions = new ObservableCollection<GenericModel>
        {
            new GenericModel
            {
                Id = 0,
                Value = Translate.Text("TheContentDoesNotSatisfy")
            },
            new GenericModel
            {
                Id = 1,
                Value = Translate.Text("NotEnoughNewFeatures")
            },
            new GenericModel
            {
                Id = 2,
                Value = Translate.Text("ThePriceIsHigh")
            },
            new GenericModel
            {
                Id = 3,
                Value = Translate.Text("MyPartnerDoesNotWantPlaying")
            },
            new GenericModel
            {
                Id = 4,
                Value = Translate.Text("Other")
            }
        };
    }

    private void LoadDecideDeleteOptions()
    {
        // Follows the same layout with Other at id 4, but ids 0 to 3 map to different reasons in a
        // different order, so ids from the two lists are not interchangeable.
        DecideDeleteOptions = new ObservableCollection<GenericModel>
        {
            new GenericModel
            {
                Id = 0,
                Value = Translate.Text("NotWhatExpected")
            },
            new GenericModel
            {
                Id = 1,
                Value = Translate.Text("TheContentDoesNotSatisfy")
            },
            new GenericModel
            {
                Id = 2,
                Value = Translate.Text("MyPartnerDoesNotWantPlaying")
            },
            new GenericModel
            {
                Id = 3,
                Value = Translate.Text("ThePriceIsHigh")
            },
            new GenericModel
            {
                Id = 4,
                Value = Translate.Text("Other")
            }
        };
    }

    private async Task DeleteAccountAction()
    {
        // Any other value, including null, falls through with no action and no feedback.
        switch (PremiumState)
        {
            case UnsubscribeOptionsEnum.Premium:
                await ValidateAndDeleteAccountPremium();
                break;
            case UnsubscribeOptionsEnum.NoPremium:
                await ValidateAndDeleteAccountNoPremium();
                break;
            case UnsubscribeOptionsEnum.OnlyTrial:
                await ValidateAndDeleteAccountOnlyTrial();
                break;
        }
    }

    private async Task ValidateAndDeleteAccountPremium()
    {
        // had_premium is set before validation but is sent only if every check passes. Example:
        // subscription 7 with reason 2 sends had_premium=true, subscription_types=[7],
        // decided_unsubscribe_premium_type=2, and other_reason holding whatever text is in
        // DecideUnsubscribeOther, even when the reason is not Other.
        var data = new Dictionary<string, object>
        {
            { ConstHadPremium, true }
        };

        if (SubscriptionTypeSelected == null || DecideUnsubscribeSelected == null)
        {
            await DisplayCompleteFormDialog();
            return;
        }

        // Id 4 is Other in the unsubscribe list, so free text becomes required, and text made only
        // of whitespace is rejected.
        if (DecideUnsubscribeSelected.Id == 4)
        {
            if (string.IsNullOrEmpty(DecideUnsubscribeOther) || string.IsNullOrWhiteSpace(DecideUnsubscribeOther))
            {
                await DisplayCompleteFormDialog();
                return;
            }
        }

        // The single selected subscription is sent as a one-element list of ids.
        data.Add(ConstSubscriptionTypes, new List<int> { SubscriptionTypeSelected.Id });
        data.Add(ConstDecidedUnsubscribePremiumType, DecideUnsubscribeSelected.Id);
        data.Add(ConstOtherReason, DecideUnsubscribeOther);

        await ConfirmDeleteAccount(data);
    }

    private async Task ValidateAndDeleteAccountNoPremium()
    {
        // This branch uses only the delete-reason list; the subscription and unsubscribe
        // selections are ignored.
        var data = new Dictionary<string, object>
        {
            { ConstHadPremium, false }
        };

        if (DecideDeleteSelected == null)
        {
            await DisplayCompleteFormDialog();
            return;
        }

        if (DecideDeleteSelected.Id == 4)
        {
            if (string.IsNullOrEmpty(DecideDeleteOther) || string.IsNullOrWhiteSpace(DecideDeleteOther))
            {
                await DisplayCompleteFormDialog();
                return;
            }
        }

        data.Add(ConstDecidedDeleteAccountType, DecideDeleteSelected.Id);
        data.Add(ConstOtherReason, DecideDeleteOther);

        await ConfirmDeleteAccount(data);
    }

    private async Task ValidateAndDeleteAccountOnlyTrial()
    {
        var data = new Dictionary<string, object>
        {
            { ConstOnlyTrial, true }
        };

        // Trial-only users must answer both questions, so both selections are required.
        if (DecideUnsubscribeSelected == null || DecideDeleteSelected == null)
        {
            await DisplayCompleteFormDialog();
            return;
        }

        if (DecideUnsubscribeSelected.Id == 4)
        {
            if (string.IsNullOrEmpty(DecideUnsubscribeOther) || string.IsNullOrWhiteSpace(DecideUnsubscribeOther))
            {
                await DisplayCompleteFormDialog();
                return;
            }
        }

        if (DecideDeleteSelected.Id == 4)
        {
            if (string.IsNullOrEmpty(DecideDeleteOther) || string.IsNullOrWhiteSpace(DecideDeleteOther))
            {
                await DisplayCompleteFormDialog();
                return;
            }
        }

        data.Add(ConstDecidedUnsubscribePremiumType, DecideUnsubscribeSelected.Id);
        data.Add(ConstDecidedDeleteAccountType, DecideDeleteSelected.Id);
        // Both free texts share one field, joined by " - ". Example: unsubscribe text "too slow"
        // with no delete text gives "too slow - ", and two nulls give " - ".
        data.Add(ConstOtherReason, $"{DecideUnsubscribeOther} - {DecideDeleteOther}");

        await ConfirmDeleteAccount(data);
    }

    private async Task DisplayCompleteFormDialog()
    {
        // These are translation keys, resolved through Translate.Text below.
        const string title = "CompleteUnsubscribeFormTitle";
        const string message = "CompleteUnsubscribeFormInformation";
        var popupParameters = new PopupParameters()
        {
            Title = Translate.Text(title),
            Message = Translate.Text(message)
        };

        await PopupService.Show(new InformationPopup(popupParameters));
    }

    private async Task ConfirmDeleteAccount(Dictionary<string, object> data)
    {
        const string image = "delete_account.png";
        const string title = "DeleteAccountConfirmation";
        const string message = "DeleteInformation";
        const string secondaryButtonText = "YesDeleteAccount";
        const string buttonText = "Cancel";

        // Cancel is the primary button and the delete confirmation is the secondary one.
        // DisplayDialog returns true only for the secondary action, so only that choice continues.
        var result = await DisplayDialog(image, Translate.Text(title), Translate.Text(message),
            Translate.Text(buttonText), Translate.Text(secondaryButtonText));

        if (!result)
        {
            return;
        }

        await RunSafe(DeleteAccount(data), true);

        // IsDelete, written inside DeleteAccount, is the only success signal the following steps
        // use.
        if (!IsDelete)
        {
            return;
        }

        const string imageInformation = "account_deleted.png";
        const string titleInformation = "DeletedAccountTitle";
        const string messageInformation = "DeletedAccountTitle";

        // Passing null leaves the secondary button unset, and the result of this popup is ignored.
        await DisplayDialog(imageInformation, Translate.Text(titleInformation), Translate.Text(messageInformation),
            "Ok", null);

        // Absolute navigation resets the stack, so back cannot return to pages of the deleted
        // account.
        await RunSafe(NavigationService.NavigateAsync("/NavigationPage/WelcomePage"), true);
    }

    private async Task<bool> DisplayDialog(string image, string title, string message, string buttonText,
        string secondaryButtonText)
    {
        var popupParameters = new PopupParameters
        {
            Title = title,
            Message = message,
            Image = image,
            ButtonText = buttonText,
            CenterButtons = true
        };

        // The secondary text is set only when given, so a null or empty value leaves the popup's
        // default.
        if (!string.IsNullOrEmpty(secondaryButtonText))
        {
            popupParameters.SecondaryButtonText = secondaryButtonText;
        }

        try
        {
            // A null result, or one that is not PopupResults, counts as a refusal.
            var result = await PopupService.Show(new InformationPopup(popupParameters)) as PopupResults;

            if (result == null)
            {
                return false;
            }

            // SecondaryAction is checked first, so if both flags were set the answer would be
            // true.
            if (result.SecondaryAction)
            {
                return true;
            }

            if (result.Action)
            {
                return false;
            }
        }
        catch (Exception e)
        {
            // Logs the inner exception's message when there is one, and treats the failed dialog
            // as a refusal.
            var exception = e.InnerException ?? e;
            LocalEnv.Instance.Log.Error($"Dialog failed. {exception.Message}");
            return false;
        }

        return false;
    }

    private async Task DeleteAccount(Dictionary<string, object> data)
    {
        // The result is stored in IsDelete so that ConfirmDeleteAccount can read it after RunSafe
        // returns.
        IsDelete = await _userSource.UnsubscribeFormAndDeleteAccount(data);

        if (IsDelete)
        {
            return;
        }

        // On failure, the loading HUD is hidden before the base class's alert popup is shown.
        global::Controls.UserDialogs.Maui.UserDialogs.Instance.HideHud();
        await DisplayAlertPopup(string.Empty, string.Empty);
    }
}
