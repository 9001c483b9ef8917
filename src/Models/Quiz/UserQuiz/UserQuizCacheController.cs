/*
 * Handles a user's quiz for a given post by calling the API directly. GetAndCrate posts the post
 * id and returns the quiz model the server sends back. Delete sends a delete request to the detail
 * URL formatted with that id. The cache's own loader only produces an empty model, and failures
 * become null or false.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using velvivan.Constants;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;
using Microsoft.AppCenter.Crashes;

namespace velvivan.Models.Quiz.UserQuiz;

public class UserQuizCacheController : CacheItemController<UserQuizModel>, IUserQuizSource
{
    /// <summary>
    /// Calculate the period to check for updated/new submitted models.
    /// Default: Seconds = 15 minutes 
    /// </summary>
    public UserQuizCacheController() : base(900)
    {
    }

    protected override string Key
    {
        get { return "UserQuizModel"; }
    }
        
    protected override UserQuizModel FetchData()
    {
        // No request is made here, so the cached value is a blank model and real quiz data comes
        // only from GetAndCrate.
        return new UserQuizModel();
    }

    protected override void UpdateData(Dictionary<string, object> model)
    {
    }

    public async Task<UserQuizModel?> GetAndCrate(int postId)
    {
        try
        {
            // The body carries just the post id; postId 42 is sent as {"post": 42}.
            var values = new Dictionary<string, object> { { "post", postId } };
            return await RestUtils.Post<UserQuizModel>(RestApi.CreateClient(),
                string.Format(UrlConstants.USER_QUIZ), values);
        }
        catch (RestUtils.BadRequestException e)
        {
            LocalEnv.Instance.Log.Error("BadRequestException in UserQuizCacheController.GetAndCrate: " + e.Message);
            return null;
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error("Exception in UserQuizCacheController.GetAndCrate: " + e.Message);
            return null;
        }
    }

    public async Task<bool> Delete(int postId)
    {
        try
        {
            // The result of DeleteAsync is passed through, and exceptions turn into false, so
            // false covers both a refused delete and an error.
            return await RestUtils.DeleteAsync(RestApi.CreateClient(), 
                string.Format(UrlConstants.USER_QUIZ_DETAIL, postId));
        }
        catch (RestUtils.BadRequestException e)
        {
            LocalEnv.Instance.Log.Error("BadRequestException in UserQuizCacheController.Delete: " + e.Message);
            return false;
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error("Exception in UserQuizCacheController.Delete: " + e.Message);
            return false;
        }
    }
    
    public void InvalidateCache()
    {
        Invalidate();
    }
}
