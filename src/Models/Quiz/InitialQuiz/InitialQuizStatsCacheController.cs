/*
 * Caches the initial quiz statistics fetched from the API as a single object. Get returns null
 * instead of throwing when anything fails. Bad-request errors are only logged, while other
 * exceptions are also sent to crash tracking.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using velvivan.Constants;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;
using Microsoft.AppCenter.Crashes;

namespace velvivan.Models.Quiz.InitialQuiz;

public class InitialQuizStatsCacheController : CacheItemController<InitialQuizStatsModel>, IInitialQuizStatsSource
{
    /// <summary>
    /// Calculate the period to check for updated/new submitted models.
    /// Default: Seconds = 15 minutes 
    /// </summary>
    public InitialQuizStatsCacheController() : base(900)
    {
    }

    protected override string Key
    {
        get { return "InitialQuizStatsCacheController"; }
    }

    protected override InitialQuizStatsModel FetchData()
    {
        // GetItem reads one statistics object, unlike the list read by the question controller.
        return RestUtils.GetItem<InitialQuizStatsModel>(RestApi.CreateClient(UrlConstants.API_URL),
            UrlConstants.IQUIZ_STATS);
    }

    protected override void UpdateData(Dictionary<string, object> model)
    {
    }

    public async Task<InitialQuizStatsModel?> Get(bool reload = false)
    {
        try
        {
            if (reload)
            {
                Invalidate();
            }
            // With reload the cache is invalidated before GetData runs on a worker thread.
            return await Task.Run(GetData);

        }
        catch (RestUtils.BadRequestException e)
        {
            LocalEnv.Instance.Log.Error("BadRequestException in InitialQuizStatsCacheController.Get: " + e.Message);
            // Null, unlike the question controller's empty list, is the failure signal here, so
            // callers must check for it.
            return null;
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error("Exception in InitialQuizStatsCacheController.Get: " + e.Message);
            return null;
        }
    }

    public void InvalidateCache()
    {
        Invalidate();
    }
}
