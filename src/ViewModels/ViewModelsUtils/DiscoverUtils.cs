/*
 * Static helpers for discover posts. One opens a post's detail page; the other stores a post's
 * IsSaved flag as an event keyed by the post's guid, and returns null on success or translated
 * error text on failure.
 */
using Microsoft.AppCenter.Crashes;
using Prism.Navigation;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Session;
using velvivan.Models.Events;
using velvivan.Models.Posts;

namespace velvivan.ViewModels.ViewModelsUtils;

public class DiscoverUtils
{
    public static async Task NavigateToDetailPost(PostModel postModel, INavigationService navigationService)
    {
        await navigationService.NavigateAsync("PostPage", new NavigationParameters
        {
            { "PostObject", postModel }
        });
    }

    public static async Task<string> SavePost(IEventSources eventSources, IPostsSources postsSources, PostModel postModel)
    {
        var cardguid = postModel.Guid;

        // Without a guid no event can be keyed, so the error text comes back without calling
        // either source.
        if (cardguid == null) return Translate.Text("ErrorInRequest");

        try
        {
            // The lookup decides between updating the existing event for this guid and creating a
            // new one.
            var eventDetails = await eventSources.Detail(cardguid);

            var parameters = new Dictionary<string, object>
            {
                { "instance_guid", cardguid },
                { "event_type", 6 },
                { "saved", postModel.IsSaved }
            };

            if (eventDetails == null)
                await eventSources.Create(parameters);
            else
                await eventSources.Updated(cardguid, parameters);
            // The saved-posts cache is invalidated only after the write succeeds.
            postsSources.InvalidateCacheSaved();
            return null;
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error($"Exception in DiscoverService SaveAndUnSaveEvent: {e.Message}");

            return Translate.Text("ErrorInRequest");
        }
    }
}
