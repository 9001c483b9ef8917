using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Views;
using Microsoft.AppCenter.Crashes;
using velvivan.Libraries.Session;
using velvivan.Models;
using velvivan.Models.Dialogs;
using velvivan.Models.User;
using System.Runtime.CompilerServices;

namespace velvivan.Views.Dialogs;

public partial class MainDialogPopup : Popup
{
    private DialogModel? _dialog;
    private UserModel? _user;

    private DialogModel? Dialog
    {
        get => _dialog;
        set
        {
            if (Equals(_dialog, value))
                return;

            _dialog = value;
            OnPropertyChanged(nameof(Dialog));
        }
    }

    private UserModel? User
    {
        get => _user;
        set
        {
            if (Equals(_user, value))
                return;

            _user = value;
            OnPropertyChanged(nameof(User));
        }
    }

    private readonly IDialogSource _dialogSource;
    private readonly IMainDialogSource _mainDialogSource;

    public MainDialogPopup(
        PopupParameters popupParameters,
        IDialogSource dialogSource,
        IMainDialogSource mainDialogSource)
    {
        _dialogSource = dialogSource;
        _mainDialogSource = mainDialogSource;

        // InitializeComponent must run first so the named controls exist before InitializeDialog
        // fills them in; InitializeDialog is async void, so the constructor does not wait for it,
        // and its own catch is the only thing that handles its errors.
        InitializeComponent();
        InitializeDialog(popupParameters);
    }

    private async void InitializeDialog(PopupParameters popupParameters)
    {
        try
        {
            // A null or empty dialog list closes the popup at once, so nothing is drawn.
            if (popupParameters.Dialogs == null || popupParameters.Dialogs.Count == 0)
            {
                await CloseAsync();
                return;
            }

            SetWidth();
            // Only the first dialog in the list is shown; any later entries are ignored here.
            var dialogs = popupParameters.Dialogs.ToList();
            User = popupParameters.User;
            Dialog = dialogs[0];
            var centerContent = popupParameters.CenterContent;

            ImageGrid.IsVisible = Dialog.Image != null;
            // Color.FromArgb parses the stored color string; if parsing throws, the catch below
            // logs it and the steps after it are skipped.
            ImageBackgroundFrame.BackgroundColor = Dialog.ImageBackgroundColor != null
                ? Color.FromArgb(Dialog.ImageBackgroundColor)
                : Colors.Transparent;
            
            Image.IsVisible = Dialog.Image != null;
            Image.Source = Dialog.Image;
            
            Title.Text = Dialog?.Title ?? string.Empty;
            Title.HorizontalTextAlignment = centerContent
                ? TextAlignment.Center
                : TextAlignment.Start;
            
            Description.Text = Dialog?.Description ?? string.Empty;
            Description.HorizontalTextAlignment = centerContent
                ? TextAlignment.Center
                : TextAlignment.Start;

            // Each button is set up only when its text is present, so a dialog with no button
            // texts gets no commands.
            if (Dialog?.ButtonText != null)
            {
                PrimaryButton.IsVisible = true;
                PrimaryButton.Title = Dialog.ButtonText;
                PrimaryButton.Command = new Command(async () => await PrimaryButtonAction());
            }

            if (Dialog?.SecondaryButtonText != null)
            {
                SecondaryButton.IsVisible = true;
                SecondaryButton.Title = Dialog.SecondaryButtonText;
                SecondaryButton.Command = new Command(async () => await SecondaryButtonAction());
            }

            LoadInstructions(dialogs[0]);
        }
        catch (Exception exception)
        {
            Crashes.TrackError(exception);
            LocalEnv.Instance.Log.Error($"Error in {nameof(MainDialogPopup)}.{nameof(InitializeDialog)}: {exception.Message}");
        }
    }

    private void SetWidth()
    {
        try
        {
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            // Width is converted from pixels to device-independent units, e.g. 1080 px at density
            // 2.75 gives about 392.7.
            GridBase.WidthRequest = displayInfo.Width / displayInfo.Density;
        }
        catch (Exception exception)
        {
            // If the display info cannot be read, the width falls back to a fixed 300.
            GridBase.WidthRequest = 300;
            
            Crashes.TrackError(exception);
            LocalEnv.Instance.Log.Error($"Error in {nameof(MainDialogPopup)}.{nameof(SetWidth)}: {exception.Message}");
        }
    }

    private void LoadInstructions(DialogModel? dialog)
    {
        if (dialog == null)
            return;

        var content = dialog.InstructionsDescription;

        if (string.IsNullOrEmpty(content))
            return;

        var collections = new ObservableCollection<GenericModel>();
        // Each line becomes one numbered item: "a\nb" gives Id 1 "a" and Id 2 "b", and a trailing
        // newline adds an empty last item.
        var instructions = content.Split('\n');
        var index = 1;

        foreach (var instruction in instructions)
        {
            collections.Add(new GenericModel
            {
                Id = index++, 
                Value = instruction
            });
        }

        // The instruction frame is shown only when there is instruction text; otherwise the method
        // returns earlier and leaves it as it was.
        InstructionFrame.IsVisible = true;
        InstructionsTitle.Text = dialog.InstructionsTitle ?? string.Empty;
        BindableLayout.SetItemsSource(Instructions, collections);
    }

    private async Task PrimaryButtonAction()
    {
        if (Dialog == null)
            return;
        
        MarkViewedDialogsAsync(Dialog.Id);
        
        // When the primary button is the action button, the popup closes with the dialog as its
        // result; otherwise it closes with no result.
        if (Dialog.IsSecondaryButtonAction == false)
        {
            await CloseDialog(Dialog);
            return;
        }
        
        await CloseAsync();
    }

    private async Task SecondaryButtonAction()
    {
        if (Dialog == null)
            return;
        
        MarkViewedDialogsAsync(Dialog.Id);
        
        // This mirrors PrimaryButtonAction: the secondary button returns the dialog as the result
        // only when IsSecondaryButtonAction is true.
        if (Dialog.IsSecondaryButtonAction)
        {
            await CloseDialog(Dialog);
            return;
        }

        await CloseAsync();
    }
    
    private void MarkViewedDialogsAsync(int dialogId)
    {
        // The call is queued and not awaited, so the popup closes without waiting for the read
        // mark to be saved.
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            // Nothing is marked as read when there is no user id.
            if (User?.Id == null)
                return;
            
            await _dialogSource.MarkAsRead(dialogId, User.Id);
            // The cache is invalidated only after MarkAsRead finishes, so the next load reflects
            // the dialog as read.
            _mainDialogSource.InvalidateCache();
        });
    }
    
    /// <summary>
    /// Passing the dialog to CloseAsync makes it the popup's result for the caller.
    /// </summary>
    private async Task CloseDialog(DialogModel dialog) => await CloseAsync(dialog);
}
