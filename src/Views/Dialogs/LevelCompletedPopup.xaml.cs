/*
 * Shows the result of a finished level: the constructor loads the XAML, then fills the title,
 * description, tip card, content text and main button from the passed parameters. The text is
 * chosen by two flags, premium and finished. Those flags are stored during setup and read again
 * when the main button is pressed, so the closing result depends on that earlier step. The top-bar
 * button closes with no result. Errors are sent to crash tracking and the log instead of being
 * thrown.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Devices;
using Prism.Commands;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Session;
using velvivan.Models.Categories;
using velvivan.Models.Dialogs;
using velvivan.Models.UserMaps;

namespace velvivan.Views.Dialogs;

public partial class LevelCompletedPopup : Popup
{
  /// <summary>
  /// Set once from the parameters and read by NextMapAction; both stay false if the category is
  /// missing.
  /// </summary>
  private bool _isFinished;
  private bool _isPremium;

  public LevelCompletedPopup(PopupParameters popupParameters)
  {
    InitializeComponent();
    InitializeDialog(popupParameters);
  }

  /// <summary>
  /// Initializes dialog properties and behaviors based on the completed level's data.
  /// </summary>
  /// <param name="popupParameters">Parameters containing information about the completed level.</param>
  private void InitializeDialog(PopupParameters popupParameters)
  {
    try
    {
      SetWidth();

      var category = popupParameters.Category;
      if (category == null)
      {
        Crashes.TrackError(new ArgumentNullException(nameof(popupParameters.Category)));
        // A missing category stops setup here, so nothing below, including either button command,
        // is assigned.
        return;
      }

      _isPremium = popupParameters.IsPremium;
      _isFinished = popupParameters.Finished;

      TopbarView.CloseBackCommand = new DelegateCommand(async () => await CloseAsync());

      // Set title
      TitleView.Text = _isFinished ? Translate.Text("CongratulationsCompletedMap") : Translate.Text("Congratulations");

      // Set description
      var userMap = popupParameters.UserMap;
      var descriptionText = string.Format(Translate.Text("CompletedMapTip"), userMap?.TitleInMap ?? Translate.Text("Level"));
      // If the user map or its map is null, the quotes enclose an empty name.
      descriptionText += category.Name + ", '" + userMap?.Map?.Name + "'.\n\n";
      descriptionText += Translate.Text("CompletedMapTipReward");
      DescriptionView.Text = descriptionText;

      // Set tip template
      TipTemplateView.BadgeText = string.Format(Translate.Text("YourTipOf"), category.Name);
      if (category.MapImageTip != null)
      {
        TipTemplateView.Image = category.MapImageTip;
      }
      TipTemplateView.Tip = userMap?.Tip?.Description ?? string.Empty;

      // Set content text
      ContentTextView.Text = Translate.Text("GoPremiumFirstMap");
      ContentTextView.IsVisible = _isPremium;
      // Finished overrides premium: the content text is then shown with the completed-maps text.
      if (_isFinished)
      {
        ContentTextView.IsVisible = true;
        ContentTextView.Text = Translate.Text("CompletedMaps");
      }

      // Set main button
      MainButtonView.Title = Translate.Text("StartYourFreeTrial");
      if (_isPremium)
      {
        // The level shown is Order + 2, so a map with Order 3 gives level 5; a missing map makes
        // the nullable sum null, which formats as empty.
        MainButtonView.Title = string.Format(Translate.Text("StarLevelOf"), userMap?.Map?.Order + 2);
      }
      // Checked last so its title replaces both earlier choices.
      if (_isFinished)
      {
        MainButtonView.Title = Translate.Text("GoToMaps");
      }
      MainButtonView.Command = new DelegateCommand(async () => await NextMapAction());
    }
    catch (Exception ex)
    {
      Crashes.TrackError(ex);
      LocalEnv.Instance.Log.Error($"Error in {nameof(LevelCompletedPopup)}.{nameof(InitializeDialog)}: {ex.Message}");
    }
  }

  /// <summary>
  /// Sets the width of the dialog based on the device's display information.
  /// </summary>
  private void SetWidth()
  {
    try
    {
      var displayInfo = DeviceDisplay.MainDisplayInfo;
      // Converts physical pixels to device-independent units, for example 1080 px at density 3
      // gives 360.
      var dialogWidth = displayInfo.Width / displayInfo.Density;
      GridBase.WidthRequest = dialogWidth;
    }
    catch (Exception ex)
    {
      // Fixed width used when the display info cannot be read.
      GridBase.WidthRequest = 300;
      Crashes.TrackError(ex);
      LocalEnv.Instance.Log.Error($"Error in {nameof(LevelCompletedPopup)}.{nameof(SetWidth)}: {ex.Message}");
    }
  }

  /// <summary>
  /// Closes the dialog with a result describing the chosen next action.
  /// </summary>
  private async Task NextMapAction()
  {
    var popupResult = new PopupResults();

    // The branches match the button titles: premium and unfinished requests the next level, and
    // finished requests the journey whatever the premium flag. The remaining case, whose button
    // offered the free trial, sets the secondary action instead.
    if (_isPremium && !_isFinished)
    {
      popupResult.Action = true;
      popupResult.Value = "NextLevel";
    }
    else if (_isFinished)
    {
      popupResult.Action = true;
      popupResult.Value = "SeeJourney";
    }
    else
    {
      popupResult.SecondaryAction = true;
    }

    await CloseAsync(popupResult);
  }
}
