/*
 * Builds an information popup from a PopupParameters object. The constructor loads the XAML views,
 * then shows only the image, animation, GIF, text and button sections whose parameters are set.
 * The popup width is set to 80% of the screen width. Each button closes the popup with a
 * PopupResults that has one flag set, while the top bar closes it without a result object. Setup
 * errors are sent to AppCenter and the app log, not thrown, so a faulty parameter leaves a partly
 * configured popup instead of a crash.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Views;
using velvivan.Libraries.Session;
using velvivan.Models.Dialogs;

namespace velvivan.Views.Dialogs
{
    public partial class InformationPopup : Popup
    {
        public InformationPopup(PopupParameters popupParameters)
        {
            InitializeComponent();
            // Must run after InitializeComponent, because the named views it sets up are created
            // there.
            InitializeDialog(popupParameters);
        }

        private void InitializeDialog(PopupParameters popupParameters)
        {
            try
            {
                SetWidth();
                // Closing through the top bar passes no PopupResults, so the caller can tell a
                // dismissal from either button choice.
                TopbarView.CloseBackCommand = new Prism.Commands.DelegateCommand(async () =>
                {
                    await CloseAsync();
                });
                // Image, animation and GIF are checked separately, so more than one can be visible
                // at once.
                if (!string.IsNullOrEmpty(popupParameters.Image))
                {
                    TopImageView.IsVisible = true;
                    TopImageView.Source = popupParameters.Image;
                }
                if (popupParameters.Animation != null)
                {
                    AnimationView.IsVisible = true;
                    AnimationView.Source = new SkiaSharp.Extended.UI.Controls.SKFileLottieImageSource
                    {
                        File = popupParameters.Animation,
                    };
                }
                if (!string.IsNullOrEmpty(popupParameters.Gif))
                {
                    GifView.IsVisible = true;
                    GifView.Source = popupParameters.Gif;
                }
                // Null text is replaced with an empty string, so a hidden label never keeps text
                // from an earlier value.
                TitleView.IsVisible = !string.IsNullOrEmpty(popupParameters.Title);
                TitleView.Text = popupParameters.Title ?? string.Empty;
                TitleView.HorizontalTextAlignment = popupParameters.CenterContent ? Microsoft.Maui.TextAlignment.Center : Microsoft.Maui.TextAlignment.Start;
                SubTitleView.IsVisible = !string.IsNullOrEmpty(popupParameters.SubTitle);
                SubTitleView.Text = popupParameters.SubTitle ?? string.Empty;
                SubTitleView.HorizontalTextAlignment = popupParameters.CenterContent ? Microsoft.Maui.TextAlignment.Center : Microsoft.Maui.TextAlignment.Start;
                DescriptionView.IsVisible = !string.IsNullOrEmpty(popupParameters.Message);
                DescriptionView.Text = popupParameters.Message ?? string.Empty;
                DescriptionView.HorizontalTextAlignment = popupParameters.CenterContent ? Microsoft.Maui.TextAlignment.Center : Microsoft.Maui.TextAlignment.Start;
                // The button grid stays hidden unless at least one button text is given.
                if (!string.IsNullOrEmpty(popupParameters.ButtonText))
                {
                    ButtonGrid.IsVisible = true;
                    PrimaryButton.IsVisible = true;
                    PrimaryButton.Title = popupParameters.ButtonText ?? string.Empty;
                    PrimaryButton.Command = new Prism.Commands.DelegateCommand(async () =>
                    {
                        await MakeActionAction();
                    });
                    // Centred layout: the primary spans both columns in row 0, and the secondary
                    // block below moves to row 1, so the buttons stack vertically.
                    if (popupParameters.CenterButtons)
                    {
                        ButtonGrid.SetColumn(PrimaryButton, 0);
                        ButtonGrid.SetColumnSpan(PrimaryButton, 2);
                        ButtonGrid.SetRow(PrimaryButton, 0);
                    }
                    // When a secondary button exists and buttons are not centred, the primary takes
                    // column 0 and the secondary column 1, so the two sit side by side.
                    if (!string.IsNullOrEmpty(popupParameters.SecondaryButtonText))
                    {
                        ButtonGrid.SetColumn(PrimaryButton, 0);
                        // When centred, the span stays 2 so the row 0 placement made above is
                        // kept.
                        ButtonGrid.SetColumnSpan(PrimaryButton, popupParameters.CenterButtons ? 2 : 1);
                        if (!popupParameters.CenterButtons)
                            ButtonGrid.SetColumn(SecondaryButtonText, 1);
                    }
                }
                // This block also runs when there is no primary button text. In that case the
                // secondary's column comes only from the XAML or the centred settings, because
                // column 1 is assigned only inside the primary branch.
                if (!string.IsNullOrEmpty(popupParameters.SecondaryButtonText))
                {
                    ButtonGrid.IsVisible = true;
                    SecondaryButtonText.IsVisible = true;
                    SecondaryButtonText.Title = popupParameters.SecondaryButtonText ?? string.Empty;
                    SecondaryButtonText.Command = new Prism.Commands.DelegateCommand(async () =>
                    {
                        await MakeSecondaryActionAction();
                    });
                    if (popupParameters.CenterButtons)
                    {
                        ButtonGrid.SetColumnSpan(SecondaryButtonText, 2);
                        ButtonGrid.SetRow(SecondaryButtonText, 1);
                        // The 12-unit top margin separates the stacked secondary button from the
                        // primary above it.
                        SecondaryButtonText.Margin = new Microsoft.Maui.Thickness(0, 12, 0, 0);
                    }
                }
            }
            catch (Exception Ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(Ex);
                LocalEnv.Instance.Log.Error($"Error in {nameof(InformationPopup)}.{nameof(InitializeDialog)}: {Ex.Message}", null, "", 105);
            }
        }

        private void SetWidth()
        {
            try
            {
                var mainDisplayInfo = Microsoft.Maui.Devices.DeviceDisplay.MainDisplayInfo;
                // Converts pixels to device-independent units before scaling. For example, 1080 px
                // at density 2.625 gives about 411.4 units, and 80% of that is about 329.1.
                var width = mainDisplayInfo.Width / mainDisplayInfo.Density * 0.8;
                GridBase.WidthRequest = width;
            }
            catch (Exception Ex)
            {
                // A fixed fallback width, so the popup still has a usable size if reading the
                // display info fails.
                GridBase.WidthRequest = 300;
                Microsoft.AppCenter.Crashes.Crashes.TrackError(Ex);
                LocalEnv.Instance.Log.Error($"Error in {nameof(InformationPopup)}.{nameof(SetWidth)}: {Ex.Message}", null, "", 124);
            }
        }

        private async Task MakeActionAction()
        {
            // Action = true tells the caller that the primary button was chosen.
            await CloseAsync(new PopupResults() { Action = true });
        }

        private async Task MakeSecondaryActionAction()
        {
            // SecondaryAction is set on its own, so a caller reading the result sees exactly one
            // of the two flags.
            await CloseAsync(new PopupResults() { SecondaryAction = true });
        }
    }
}
