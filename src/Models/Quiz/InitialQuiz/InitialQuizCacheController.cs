/*
 * Supplies the initial quiz questions through a cache that loads them from the API on demand, and
 * posts quiz answers straight to the server without going through the cache. Get and Respond turn
 * every failure into an empty list or false. Bad-request errors are only logged, while any other
 * exception is also reported to crash tracking.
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

public class InitialQuizCacheController : CacheItemController<List<QuizQuestionModel>>, IInitialQuizSource
{
    /// <summary>
    /// Calculate the period to check for updated/new submitted models.
    /// Default: Seconds = 15 minutes 
    /// </summary>
    public InitialQuizCacheController() : base(900)
    {
    }

    protected override string Key
    {
        get { return "UserQuizModel"; }
    }
        
    protected override List<QuizQuestionModel> FetchData()
    {  
       // Synchronous override that reads the whole question list, using a client built for the API
       // base URL.
       return RestUtils.GetItems<QuizQuestionModel>(RestApi.CreateClient(UrlConstants.API_URL),
                UrlConstants.IQUIZ);
    }

    protected override void UpdateData(Dictionary<string, object> model)
    {
    }

    public async Task<IEnumerable<QuizQuestionModel>?> Get(bool reload = false)
    {
        try
        {
            if (reload)
            {
                Invalidate();
            }
            // Task.Run keeps the synchronous, possibly network-bound GetData off the caller's
            // thread; with reload the cached entry is invalidated first.
            return await Task.Run(GetData);
        }
        catch (RestUtils.BadRequestException e)
        {
            LocalEnv.Instance.Log.Error("BadRequestException in InitialQuizCacheController.Get: " + e.Message);
            // Failures yield an empty list rather than null, so callers can iterate the result
            // without a null check.
            return new List<QuizQuestionModel>();
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error("Exception in InitialQuizCacheController.Get: " + e.Message);
            return new List<QuizQuestionModel>();
        }
    }
    
    public async Task<bool> Respond(Dictionary<string, object> model)
    {
        try
        {
            
            // The answer dictionary is posted exactly as given, and the client here is created
            // without the API base URL, unlike in FetchData; true only means the post did not
            // throw.
            await RestUtils.SimplePost(RestApi.CreateClient(), UrlConstants.IQUIZ_ANSWERS,
                model);
            return true;
        }
        catch (RestUtils.BadRequestException e)
        {
            LocalEnv.Instance.Log.Error("BadRequestException in InitialQuizCacheController.Respond: " + e.Message);
            return false;
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error("Exception in InitialQuizCacheController.Respond: " + e.Message);
            return false;
        }
    }
    
    public void InvalidateCache()
    {
        Invalidate();
    }
}
