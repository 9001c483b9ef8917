/*
 * Drives the password-recovery page through one bool. Sending an email sets
 * RecoverPasswordSuccessful to true when the user source returns no message. The try-again command
 * sets it back to false. A non-empty message from the user source is shown in an information popup
 * and leaves the flag unchanged. The request runs inside RunSafe from the base class, so
 * exceptions thrown by the user source go there rather than to the popup path.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models.Dialogs;
using velvivan.Models.User;
using velvivan.Utils;
using velvivan.Views.Dialogs;

namespace velvivan.ViewModels.LoginRegister;

public class RecoverPasswordPageViewModel : ViewModelBase
{
    private string _email;
    private bool _recoverPasswordSuccessful;
    private DelegateCommand _sendEmailCommand;
    private DelegateCommand _tryAgainRecoverPasswordCommand;

    public bool RecoverPasswordSuccessful
    {
        get => _recoverPasswordSuccessful;
        set
        {
            if (_recoverPasswordSuccessful == value)
            {
                return;
            }

            _recoverPasswordSuccessful = value;
            OnPropertyChanged(nameof(RecoverPasswordSuccessful));
        }
    }

    public string Email
    {
        get => _email;
        set
        {
            if (string.Equals(_email, value, StringComparison.Ordinal))
            {
                return;
            }

            _email = value;
            OnPropertyChanged(nameof(Email));
        }
    }

    public DelegateCommand SendEmailCommand
    {
        get => _sendEmailCommand;
        set
        {
            if (Equals(_sendEmailCommand, value))
            {
                return;
            }

            _sendEmailCommand = value;
            OnPropertyChanged(nameof(SendEmailCommand));
        }
    }

    public DelegateCommand TryAgainRecoverPasswordCommand
    {
        get => _tryAgainRecoverPasswordCommand;
        set
        {
            if (Equals(_tryAgainRecoverPasswordCommand, value))
            {
                return;
            }

            _tryAgainRecoverPasswordCommand = value;
            OnPropertyChanged(nameof(TryAgainRecoverPasswordCommand));
        }
    }

    public RecoverPasswordPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator,
        IPopupService popupService, IUserSource userSource) : base(navigationService, eventAggregator, popupService,
        userSource)
    {
        SendEmailCommand = new DelegateCommand(async () => await ContinueAction());
        // This only resets the flag; Email keeps its value, so the previous address stays filled
        // in.
        TryAgainRecoverPasswordCommand = new DelegateCommand(() => RecoverPasswordSuccessful = false);
    }

    private async Task ContinueAction()
    {
        // A null email does nothing, while an empty string is still forwarded to the user source.
        if (Email == null)
        {
            return;
        }

        await RunSafe(DoRecoverPassword(Email));
    }

    private async Task DoRecoverPassword(string email)
    {
        // Failure comes back as a returned message, and null or empty counts as success; thrown
        // exceptions propagate to RunSafe instead.
        var messageError = await UserSource.RecoverPasswordByEmail(email);

        if (!string.IsNullOrEmpty(messageError))
        {
            var popupParameters = new PopupParameters
            {
                Title = Translate.Text("Information"),
                Message = messageError
            };

            await PopupService.Show(new InformationPopup(popupParameters));
            return;
        }

        // The flag is set only after success, so a failed attempt leaves the page in whatever
        // state it was already in.
        RecoverPasswordSuccessful = true;
    }
}
