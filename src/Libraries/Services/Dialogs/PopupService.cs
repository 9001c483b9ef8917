/*
 * Shows popups on the current main page and keeps the latest loading popup so it can be closed
 * later. Loading stores a new LoadingPopup and HideLoading closes the stored one; a second Loading
 * replaces the reference to the first. All errors go to crash tracking and the log instead of the
 * caller.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.AppCenter.Crashes;
using velvivan.Libraries.Session;
using velvivan.Views.Dialogs;

namespace velvivan.Libraries.Services.Dialogs;

public class PopupService : IPopupService
{
    /// <summary>
    /// Looked up on every use; a missing application or main page throws here.
    /// </summary>
    private static Page Page => Application.Current?.MainPage ?? throw new NullReferenceException();
    private LoadingPopup? LoadingPopup { get; set; }
    
    public void HideLoading()
    {
        try
        {
            LoadingPopup?.Close();
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            LocalEnv.Instance.Log.Error($"Error in {nameof(PopupService)}.{nameof(HideLoading)}: {ex.Message}");
        }
    }

    public void Loading()
    {
        try
        {
            LoadingPopup = new LoadingPopup();
            Page.ShowPopup(LoadingPopup);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            LocalEnv.Instance.Log.Error($"Error in {nameof(PopupService)}.{nameof(Loading)}: {ex.Message}");
        }
    }
    
    public async Task<object?> Show(CommunityToolkit.Maui.Views.Popup popup)
    {
        try
        {
            return await Page.ShowPopupAsync(popup);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            LocalEnv.Instance.Log.Error("Error showing popup: " + ex.Message);
            return null;
        }
    }
}
