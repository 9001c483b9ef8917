/*
 * Fetches the whole walkthrough list from the API and serves it through the base cache, which
 * receives 900. Get returns the cached list and invalidates it first when reload is true. MarkRead
 * patches one walkthrough to add the user, then invalidates. WalkthroughId carries the target id
 * from MarkRead into UpdateData, so it must be set before the update runs. Failures are logged and
 * become null or false instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;
using velvivan.Models.Walkthrough;

namespace velvivan.Models.Walkthrough;

using static RestUtils;

/// <summary>
/// Caches the walkthrough list under one key, so marking one as read drops the cached list.
/// </summary>
public class WalkthroughCacheController(): CacheItemController<IEnumerable<WalkthroughModel>>(900), IWalkthroughSource
{
    /// <summary>
    /// Starts empty; MarkRead fills it, so id 12 formats WALKTHROUGH_DATAIL with "12".
    /// </summary>
    private string WalkthroughId { get; set; } = string.Empty;
    protected override string Key => "WalkthroughCacheController";

    protected override IEnumerable<WalkthroughModel> FetchData()
    {
        return GetItems<WalkthroughModel>(RestApi.CreateClient(Constants.UrlConstants.API_URL),
            Constants.UrlConstants.WALKTHROUGH);
    }

    protected override void UpdateData(Dictionary<string, object> model)
    {
        Patch<WalkthroughModel>(RestApi.CreateClient(), string.Format(Constants.UrlConstants.WALKTHROUGH_DATAIL, WalkthroughId), model);
    }

    public async Task<IEnumerable<WalkthroughModel>> Get(bool reload = false)
    {
        try
        {
            if (reload)
            {
                Invalidate();
            }
            // GetData is synchronous, so Task.Run keeps the fetch off the caller's thread.
            var data = await Task.Run(GetData);
            return data;
        }
        catch (BadRequestException e)
        {
            LocalEnv.Instance.Log.Error("BadRequestException in WalkthroughCacheController.Get: " + e.Message);
            return null;
        }
        catch (Exception e)
        {
            // Only unexpected exceptions go to App Center Crashes; bad requests are just logged.
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error("Exception in WalkthroughCacheController.Get: " + e.Message);
            return null;
        }
    }

    public async Task<bool> MarkRead(int id, int userId)
    {
        try
        {
            // Sets the id that UpdateData reads; concurrent MarkRead calls on one instance would
            // share it.
            WalkthroughId = id.ToString();
            // Sends the single user id inside a list under "users".
            var data = new Dictionary<string, object>
            {
                {"users", new List<int?> { userId }},
            };
            await Task.Run(() =>
            {
                UpdateDataAndInvalidateCache(data);
            });
            return true;
        }
        catch (BadRequestException e)
        {
            LocalEnv.Instance.Log.Error("BadRequestException in WalkthroughCacheController.MarkRead: " + e.Message);
            return false;
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error("Exception in WalkthroughCacheController.MarkRead: " + e.Message);
            return false;
        }
    }

    public void InvalidateCache()
    {
        Invalidate();
    }
}
