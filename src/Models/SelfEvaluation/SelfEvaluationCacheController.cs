/*
 * Loads one self-evaluation per category through the inherited cache and posts the answers for a
 * category. GetQuestionsAsync first sets CategoryId, because both Key and FetchData read it. It
 * then runs the base GetData on a thread-pool thread. Fetch failures are logged and become an
 * empty question list, while send failures are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using velvivan.Constants;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;

namespace velvivan.Models.SelfEvaluation
{
    public class SelfEvaluationCacheController : CacheItemController<SelfEvaluationModel>, ISelfEvaluationSources
    {
        public SelfEvaluationCacheController() : base(15 * 60)
        {
        }

        private int CategoryId { get; set; }

        /// <summary>
        /// The key embeds the category id, so category 7 is stored as
        /// "SelfEvaluationCacheController7" and categories never share an entry.
        /// </summary>
        protected override string Key => "SelfEvaluationCacheController" + CategoryId;

        protected override SelfEvaluationModel FetchData()
        {
            // Get Data from Rest API
            return RestUtils.GetItem<SelfEvaluationModel>(RestApi.CreateClient(UrlConstants.API_URL), 
                string.Format(UrlConstants.SEVAL, CategoryId));
        }

        protected override void UpdateData(Dictionary<string, object> model)
        {
            // Nothing to do here
        }

        public async Task<IEnumerable<Quiz.QuizQuestionModel>> GetQuestionsAsync(int categoryId)
        {
            try
            {
                // This must be set before GetData, since the key lookup and the fetch URL both
                // read this property.
                CategoryId = categoryId;
                var selfEvaluation = await Task.Run(GetData);
                // A null activities list from the server becomes an empty list, so callers can
                // enumerate without a null check.
                return selfEvaluation.Activities ?? new List<Quiz.QuizQuestionModel>();
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error($"BadRequestException in SelfEvaluationCacheController.GetQuestionsAsync: {e.Message}");
                return new List<Quiz.QuizQuestionModel>();
            }
            catch (Exception e)
            {
                LocalEnv.Instance.Log.Error($"Exception in SelfEvaluationCacheController.GetQuestionsAsync: {e.Message}");
                return new List<Quiz.QuizQuestionModel>();
            }
        }

        /// <summary>
        /// Errors are logged and rethrown, so callers can tell if it failed. The cache isn't
        /// invalidated.
        /// </summary>
        public async Task SendAnswers(int categoryId, Dictionary<string, object> model)
        {
            try
            {
                // The post URL is built from the argument directly; setting CategoryId here only
                // changes which cache key later calls use.
                CategoryId = categoryId;
                await RestUtils.SimplePost(RestApi.CreateClient(), 
                    string.Format(UrlConstants.SEVAL_ANSWERS, categoryId), model);
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error($"BadRequestException in SelfEvaluationCacheController.SendAnswers: {e.Message}");
                throw;
            }
            catch (Exception e) 
            {
                LocalEnv.Instance.Log.Error($"Exception in SelfEvaluationCacheController.SendAnswers: {e.Message}");
                throw;
            }
        }
    }
}
