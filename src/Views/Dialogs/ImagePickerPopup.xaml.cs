/*
 * Shows a popup for choosing between camera and gallery. On construction it sizes itself and wires
 * its controls. The top bar's close dismisses with no result, while each button dismisses with a
 * PopupResults whose Action is true and whose Value is "GoCamera" or "GoGallery".
 */
using CommunityToolkit.Maui.Views;
using Microsoft.AppCenter.Crashes;
using velvivan.Libraries.Session;

namespace velvivan.Views.Dialogs;

public partial class ImagePickerPopup : Popup
{
    #region View Initialization
    public ImagePickerPopup()
    {
        InitializeComponent();

        // Must follow InitializeComponent, because the named controls it uses are created there.
        InitializeDialog();
    }

    private void InitializeDialog()
    {
        try
        {
            SetWidth();

            TopbarView.CloseBackCommand = new Prism.Commands.DelegateCommand(async () => await CloseAsync());

            CamaraButton.Command = new Prism.Commands.DelegateCommand(async () => await CloseDialog("GoCamera"));

            GalleryButton.Command = new Prism.Commands.DelegateCommand(async () => await CloseDialog("GoGallery"));
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            LocalEnv.Instance.Log.Error($"Error in {nameof(ImagePickerPopup)}.{nameof(InitializeDialog)}: {ex.Message}");
        }
    }

    private void SetWidth()
    {
        try
        {
            var _mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            // Width is in pixels, so dividing by Density gives device-independent units. For
            // example, 1080 px at density 3 gives 360, and 80% of that is 288.
            GridBase.WidthRequest = (_mainDisplayInfo.Width / _mainDisplayInfo.Density) * 0.8;
        }
        catch (Exception ex)
        {
            // Falls back to a fixed width when the display information cannot be read.
            GridBase.WidthRequest = 300;
            Crashes.TrackError(ex);
            LocalEnv.Instance.Log.Error($"Error in {nameof(ImagePickerPopup)}.{nameof(SetWidth)}: {ex.Message}");
        }
    }
    #endregion

    private async Task CloseDialog(string type)
    {
        await CloseAsync(new Models.Dialogs.PopupResults()
        {
            Action = true,
            Value = type
        });
    }
}
