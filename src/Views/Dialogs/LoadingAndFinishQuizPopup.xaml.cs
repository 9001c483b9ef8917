/*
 * Popup shown when a quiz finishes. The constructor sizes it to the screen and then reads the
 * incoming parameters to pick the image, the description and which buttons are visible. When
 * results are requested, it runs a timed progress bar and then closes itself. Each way of closing
 * returns a different result: a PopupParameters with Type "PendingCouple" or "SeeResult" plus the
 * current BalanceRelationship, or no result from the home button. Any exception during setup is
 * tracked, logged and closes the popup.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Devices;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Session;
using velvivan.Models.Dialogs;
using velvivan.Models.Quiz.InitialQuiz;
using velvivan.ViewModels.Home.Journey;

namespace velvivan.Views.Dialogs;

public partial class LoadingAndFinishQuizPopup : Popup
{
    private readonly IJourneySource _journeySource;
    
    /// <summary>
    /// Duration in milliseconds of the progress-bar animation, which runs from its current value to
    /// 1 before the popup closes with "SeeResult".
    /// </summary>
    public const uint TimeToWait = 7000;

    private InitialQuizStatsModel _balanceRelationship;

    /// <summary>
    /// The bindable properties raise OnPropertyChanged only when the value actually changes, so
    /// bindings are not refreshed on repeated assignments.
    /// </summary>
    public InitialQuizStatsModel BalanceRelationship
    {
        get => _balanceRelationship;
        set
        {
            if (Equals(_balanceRelationship, value)) return;
            _balanceRelationship = value;
            OnPropertyChanged();
        }
    }

    private bool _isPendingResultCouple;

    public bool IsPendingResultCouple
    {
        get => _isPendingResultCouple;
        set
        {
            if (_isPendingResultCouple == value) return;
            _isPendingResultCouple = value;
            OnPropertyChanged();
        }
    }

    private bool _isSeeResult;

    public bool IsSeeResult
    {
        get => _isSeeResult;
        set
        {
            if (_isSeeResult == value) return;
            _isSeeResult = value;
            OnPropertyChanged();
        }
    }

    private bool _isWithoutCouple;

    public bool IsWithoutCouple
    {
        get => _isWithoutCouple;
        set
        {
            if (_isWithoutCouple == value) return;
            _isWithoutCouple = value;
            OnPropertyChanged();
        }
    }

    private string _coupleName;

    public string CoupleName
    {
        get => _coupleName;
        set
        {
            if (string.Equals(_coupleName, value, StringComparison.Ordinal)) return;
            _coupleName = value;
            OnPropertyChanged();
        }
    }

    public LoadingAndFinishQuizPopup(PopupParameters popupParameters, IJourneySource journeySource)
    {
        _journeySource = journeySource;
        InitializeComponent();
        InitializeDialog(popupParameters);
    }

    /// <summary>
    /// This is async void because the constructor cannot await it, so every exception is caught
    /// here rather than escaping the method.
    /// </summary>
    private async void InitializeDialog(PopupParameters popupParameters)
    {
        
        try
        {
            InitializeDialogSizes();

            // With no user or stats, setup stops here and the controls keep the state defined in
            // XAML, for example the loading indicator.
            if (popupParameters.User == null || popupParameters.BalanceRelationship == null) return;
            BalanceRelationship = popupParameters.BalanceRelationship;
            IsSeeResult = popupParameters.IsSeeResult;

            // A null couple name falls back to the translated "YourPartner" text, so the format
            // calls below always receive a value.
            string coupleName = popupParameters.User.CoupleName ?? Translate.Text("YourPartner");

            PrincipalImage.Source = popupParameters.IsSeeResult ? "results.png" : "test_completed.png";

            // The description is set in layers: the invite text first, replaced by the
            // pending-couple text, and finally replaced by the calculating text when results are
            // being shown.
            Description.Text = Translate.Text("InviteYourCoupleInitialQuizDescriptionDialog");

            if (popupParameters.PendingCouple)
                Description.Text = string.Format(Translate.Text("PendingCoupleInitialQuizDescriptionDialog"),
                    coupleName);

            if (BalanceRelationship != null)
            {
                Loading.IsVisible = false;
                BalanceRelationshipButton.IsVisible = true;

                InvitePartnerButton.IsVisible = popupParameters.IsWithoutCouple;
                NotifyCoupleButton.IsVisible = popupParameters.PendingCouple;

                NotifyCoupleButton.Title = string.Format(Translate.Text("NotifyTo"), coupleName);
                // Closing with "PendingCouple" tells the caller that the notify action was chosen,
                // as opposed to "SeeResult" or the empty result from the home button.
                NotifyCoupleButton.Command = new Command(async void () => { await CloseDialog("PendingCouple"); });

                GoHomeButton.IsVisible = popupParameters.IsWithoutCouple || popupParameters.PendingCouple;
                GoHomeButton.Command = new Command(async void () => { await CloseAsync(); });

                // In this path the popup closes itself after the animation finishes, with no user
                // input needed.
                if (popupParameters.IsSeeResult)
                {
                    ProgressBar.IsVisible = true;
                    Description.Text = Translate.Text("CalculateResultInitialQuizDescriptionDialog");
                    WaitABitView.IsVisible = true;
                    await AnimatedProgressBar();
                    await CloseDialog("SeeResult");
                }
            }
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error(
                $"Error in {nameof(LoadingAndFinishQuizPopup)}.{nameof(InitializeDialog)}: {e.Message}");
            await CloseAsync();
        }
    }

    private void InitializeDialogSizes()
    {
        try
        {
            var display = DeviceDisplay.MainDisplayInfo;
            // Converts physical pixels to device-independent units. For example, a 1080×2340 px
            // screen at density 3 gives a width of 360 and a height of 780 × 0.95 = 741.
            GridBase.WidthRequest = display.Width / display.Density;
            GridBase.HeightRequest = display.Height / display.Density * 0.95;
        }
        catch (Exception e)
        {
            // On failure only the width gets a fallback value; the height keeps its XAML value.
            GridBase.WidthRequest = 600;
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error(
                $"Error in {nameof(LoadingAndFinishQuizPopup)}.{nameof(InitializeDialogSizes)}: {e.Message}");
        }
    }

    private async Task AnimatedProgressBar()
    {
        await ProgressBar.ProgressTo(1,
            TimeToWait, Easing.Linear);
    }

    private async Task CloseDialog(string type)
    {
        // Returns the stats alongside the type so the caller can act on them after the popup
        // closes.
        await CloseAsync(new PopupParameters
        {
            BalanceRelationship = BalanceRelationship,
            Type = type
        });
    }

}
