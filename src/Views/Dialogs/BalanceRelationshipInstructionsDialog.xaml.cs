/*
 * Sets up a full-screen test instructions dialog. It sizes the root grid to the main display,
 * shows the question count, and fills that count into the first instruction before binding the
 * list to a layout. Closing returns no result, while starting returns "Action", so the caller can
 * tell the two apart.
 */
namespace velvivan.Views.Dialogs;

using System.Collections.ObjectModel;
using Microsoft.AppCenter.Crashes;
using velvivan.Libraries.i18n;
using velvivan.Models;

public partial class BalanceRelationshipInstructionsDialog
{
    /// <summary>
    /// Three translated entries are built for each dialog instance, and only Id 1 gets the count
    /// inserted.
    /// </summary>
    private ObservableCollection<GenericModel> Instructions { get; } =
    [
        new GenericModel() { Id = 1, Text = Translate.Text("BRInstrunctions1") },
        new GenericModel() { Id = 2, Text = Translate.Text("BRInstrunctions2") },
        new GenericModel() { Id = 3, Text = Translate.Text("BRInstrunctions3") },
    ];
    public BalanceRelationshipInstructionsDialog(int totalQuestions)
    {
        InitializeComponent();
        InitializeDialog(totalQuestions);
    }

    private void InitializeDialog(int totalQuestions)
    {
        InitializeDialogSizes();

        // A zero or negative count falls back to 21, so 0 shows "21 Questions".
        totalQuestions = totalQuestions > 0 ? totalQuestions : 21;

        NumberQuestionsText.Text = $"{totalQuestions} " + Translate.Text("Questions");
        foreach (var instruction in Instructions)
        {
            instruction.Text = instruction.Id == 1 && instruction.Text != null
                ? string.Format(instruction.Text, totalQuestions)
                : instruction.Text;
        }

        BindableLayout.SetItemsSource(InstructionsStackLayout, Instructions);

        TopbarView.CloseBackCommand = new Prism.Commands.DelegateCommand(async () =>
        {
            await CloseAsync();
            
        });

        StartTestButton.Command = new Prism.Commands.DelegateCommand(async () =>
        {
            await CloseAsync("Action");
        });
            
    } 

    private void InitializeDialogSizes()
    {
        try
        {
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            // Pixels divided by density give device-independent units, e.g. 1080 / 2.625 ≈ 411.
            GridBase.WidthRequest = displayInfo.Width / displayInfo.Density;
            GridBase.HeightRequest = (displayInfo.Height / displayInfo.Density) * 0.95;
        }
        catch (Exception e)
        {
            // On failure, only the width gets a fixed value and the height stays unset.
            GridBase.WidthRequest = 600;
            Crashes.TrackError(e);
            Libraries.Session.LocalEnv.Instance.Log.Error($"Error in {nameof(InformationPopup)}.{nameof(InitializeDialogSizes)}: {e.Message}");
        }

    }
}
