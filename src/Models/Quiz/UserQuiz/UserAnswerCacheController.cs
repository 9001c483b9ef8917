using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using velvivan.Constants;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;
using Microsoft.AppCenter.Crashes;

namespace velvivan.Models.Quiz.UserQuiz;

/// <summary>
/// Caches the answers returned by the user answer endpoint for 900 seconds (15 minutes).
/// </summary>
public class UserAnswerCacheController : CacheItemController<IEnumerable<UserAnswerModel>>, IUserAnswerSource
{
    /// <summary>
    /// Calculate the period to check for updated/new submitted models.
    /// Default: Seconds = 15 minutes 
    /// </summary>
    public UserAnswerCacheController() : base(900)
    {
    }

    protected override string Key
    {
        get { return "UserAnswerModel"; }
    }
        
    protected override IEnumerable<UserAnswerModel> FetchData()
    {
        try
        { 
            // A failed fetch is rethrown, so an outage is not cached like "no answers".
            return RestUtils.GetItems<UserAnswerModel>(RestApi.CreateClient(),
                UrlConstants.USER_ANSWER);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            LocalEnv.Instance.Log.Error("Exception in UserAnswerCacheController in get: "+ex.Message);
            throw;

        }
    }

    protected override void UpdateData(Dictionary<string, object> model)
    {
    }

    /// <summary>
    /// Only the answer id is posted; quizId is not sent.
    /// </summary>
    public async Task CreateUserAnswers(AnswerQuizModel answerQuizModel, int quizId)
    {
        try
        {
            // Errors are logged and rethrown, so the caller can tell the answer was not saved.
            await RestUtils.SimplePost(RestApi.CreateClient(), UrlConstants.USER_ANSWER, new Dictionary<string, object>{
                {"answer", answerQuizModel.Id}
            });
        } catch (Exception ex)
        {
            Crashes.TrackError(ex);
            LocalEnv.Instance.Log.Error("Exception in CreateUserAnswer: "+ex.Message);
            throw;
        }
    }
    
    public async Task<IEnumerable<UserAnswerModel>?> GetUserAnswers(bool reload = false)
    {
        try
        {
            // Invalidating first makes GetData fetch again instead of returning the cached list.
            if (reload)
            {
                Invalidate();
            }
            // GetData runs on a worker thread because the fetch blocks.
            return await Task.Run(GetData);
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error("Exception in UserAnswerCacheController.GetUserAnswers: " + e.Message);
            // Null here means an error, unlike an empty list which means no answers.
            return null;
        }
    }

    public void InvalidateCache()
    {
        Invalidate();
    }
}
