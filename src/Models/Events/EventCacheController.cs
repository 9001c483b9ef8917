/*
 * Manages one event at a time by its instance guid. It reads the event through the cache base
 * class, creates and deletes it with direct REST calls, and moves its card state forward with
 * patches. Each guid-based method first stores the guid in Guid, which Key, FetchData and
 * UpdateData all read, so one instance serves whichever event was named last. Card states only
 * advance: Discarded acts on NotSeen, Seen acts on NotSeen or Discarded, and Complete acts on any
 * of those three. No public method lets an exception escape.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using velvivan.Constants;
using velvivan.Constants.Enums;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;

namespace velvivan.Models.Events;

public class EventCacheController : CacheItemController<EventModel>, IEventSources
{
    /// <summary>
    /// The JSON field name of EventModel.CardState, used as the patch key.
    /// </summary>
    private const string CardState = "card_state";
    
    private string Guid { get; set; }

    /// <summary>
    /// Guid "abc" gives key "EventCacheControllerabc", so each event has its own cache entry.
    /// </summary>
    protected override string Key => $"EventCacheController{Guid}";

    public EventCacheController() : base(900)
    {
    }

    protected override EventModel FetchData()
    {
        return RestUtils.GetItem<EventModel>(RestApi.CreateClient(UrlConstants.API_URL),
            string.Format(UrlConstants.EVENT, Guid));
    }

    protected override void UpdateData(Dictionary<string, object> model)
    {
        LocalEnv.Instance.Log.Info($$"""Patch event Id: {{Guid}}, and object {{model}}""");
        RestUtils.Patch<EventModel>(RestApi.CreateClient(), string.Format(UrlConstants.EVENT, Guid), model);
    }

    /// <summary>
    /// Returns null for any failure, and a missing event (NotFoundException) returns null without
    /// any logging.
    /// </summary>
    public async Task<EventModel> Detail(string instanceGuid)
    {
        try
        {
            Guid = instanceGuid;
            return await Task.Run(GetData);
        }
        catch (RestUtils.NotFoundException)
        {
            return null;
        }
        catch (RestUtils.BadRequestException e)
        {
            LocalEnv.Instance.Log.Error($"BadRequestException in EventCacheController Detail: {e.Message}");
            return null;
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error($"Exception in EventCacheController Detail: {e.Message}");
            return null;
        }
    }

    /// <summary>
    /// Posts straight to the events endpoint without touching the cache. It returns the server's
    /// created event, or null after a logged failure.
    /// </summary>
    public async Task<EventModel> Create(Dictionary<string, object> eventModel)
    {
        try
        {
            return await RestUtils.Post<EventModel>(RestApi.CreateClient(UrlConstants.API_URL), UrlConstants.EVENTS,
                eventModel);
        }
        catch (RestUtils.BadRequestException e)
        {
            LocalEnv.Instance.Log.Error($"BadRequestException in PostCacheControl Create: {e.Message}");
            return null;
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error($"Exception in PostCacheControl Create: {e.Message}");
            return null;
        }
    }

    /// <summary>
    /// Patches first, then reads again with GetData, so the caller gets the event as loaded after
    /// the update.
    /// </summary>
    public async Task<EventModel> Updated(string instanceGuid, Dictionary<string, object> eventModel)
    {
        try
        {
            Guid = instanceGuid;
            await Task.Run(() => UpdateDataAndInvalidateCache(eventModel, true));
            return await Task.Run(GetData);
        }
        catch (RestUtils.BadRequestException e)
        {
            LocalEnv.Instance.Log.Error($"BadRequestException in PostCacheControl Updated: {e.Message}");
            return null;
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error($"Exception in PostCacheControl Updated: {e.Message}");
            return null;
        }
    }
    public async Task Discarded(string instanceGuid)
    {
        try
        {
            Guid = instanceGuid;
            var eventModel = await Task.Run(GetData);
            // GetData can yield null, and then there is no state to compare, so nothing is sent.
            if (eventModel == null)
            {
                return;
            }

            // Only an unseen card becomes discarded, so discarding a card that is already seen or
            // completed sends nothing.
            if (eventModel.CardState == CardStatesEnum.NotSeen)
            {
                // The enum is sent as its integer value under "card_state".
                var markSwiped = new Dictionary<string, object> { { CardState, (int)CardStatesEnum.Discarded } };
                await Task.Run(() => UpdateDataAndInvalidateCache(markSwiped, true));
            }
        }
        catch (RestUtils.NotFoundException e)
        {
            LocalEnv.Instance.Log.Error($"NotFoundException in EventCacheController Discarded: {e.Message}");
        }
        catch (RestUtils.BadRequestException e)
        {
            LocalEnv.Instance.Log.Error($"BadRequestException in EventCacheController Discarded: {e.Message}");
        }
        catch (CacheMaxTriesException)
        {
            // Logged without a crash report, like the not-found and bad-request cases above; only
            // the general catch reports to Crashes.
            LocalEnv.Instance.Log.Error($"CacheMaxTriesException in EventCacheController Discarded");
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error($"Exception in EventCacheController Discarded: {e.Message}");
        }
    }

    public async Task Seen(string instanceGuid)
    {
        try
        {
            Guid = instanceGuid;
            var eventModel = await Task.Run(GetData);
            if (eventModel == null)
            {
                return;
            }

            // A discarded card can still be marked seen, so Seen can follow Discarded.
            if (eventModel.CardState is CardStatesEnum.NotSeen or CardStatesEnum.Discarded)
            {
                var markSeen = new Dictionary<string, object> { { CardState, (int)CardStatesEnum.Seen } };
                await Task.Run(() => UpdateDataAndInvalidateCache(markSeen, true));
            }
        }
        catch (RestUtils.BadRequestException e)
        {
            LocalEnv.Instance.Log.Error($"BadRequestException in EventCacheController Seen: {e.Message}");
        }
        catch (Exception e)
        {
            // A NotFoundException lands here, so unlike in Discarded a missing event is reported
            // to Crashes.
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error($"Exception in EventCacheController Seen: {e.Message}");
        }
    }

    public async Task UnSaveAndDeleteEvent(string instanceGuid)
    {
        try
        {
            Guid = instanceGuid;
            // Deletes by guid directly over REST, and no cache method is called here.
            await RestUtils.DeleteAsync(RestApi.CreateClient(UrlConstants.API_URL),
                string.Format(UrlConstants.EVENT, Guid));
        }
        catch (RestUtils.BadRequestException e)
        {
            LocalEnv.Instance.Log.Error(
                $"BadRequestException in EventCacheController UnSaveAndDeleteEvent: {e.Message}");
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error($"Exception in EventCacheController UnSaveAndDeleteEvent: {e.Message}");
        }
    }

    public async Task Complete(string instanceGuid)
    {
        try
        {
            Guid = instanceGuid;
            var eventModel = await Task.Run(GetData);
            if (eventModel == null)
            {
                return;
            }

            // Completed is terminal. A card that is already Completed, or has no state, matches
            // none of these, and nothing is patched.
            if (eventModel.CardState
                is CardStatesEnum.NotSeen
                or CardStatesEnum.Discarded
                or CardStatesEnum.Seen)
            {
                var markSeen = new Dictionary<string, object> { { CardState, (int)CardStatesEnum.Completed } };
                await Task.Run(() => UpdateDataAndInvalidateCache(markSeen, true));
            }
        }
        catch (RestUtils.BadRequestException e)
        {
            LocalEnv.Instance.Log.Error($"BadRequestException in EventCacheController Seen: {e.Message}");
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error($"Exception in EventCacheController Seen: {e.Message}");
        }
    }
}
