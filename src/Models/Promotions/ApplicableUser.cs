/*
 * Declares the applicable-user record read from the API and a cache controller around it.
 * FetchData loads the record with a GET on the APPLICABLE_USER endpoint and keeps it under one
 * fixed key. IsApplicableAsync posts to the same endpoint without the cache and turns the outcome
 * into a true or false answer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using velvivan.Libraries.Network;
using velvivan.Constants;
using velvivan.Libraries.Session;
using Microsoft.AppCenter.Crashes;

namespace velvivan.Models.Promotions
{
    public class ApplicableUser
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("guid")]
        public string Guid { get; set; }

        [JsonProperty("user")]
        public int User { get; set; }
    }

    public class ApplicableUserCacheController : Libraries.Cache.CacheItemController<ApplicableUser>, IApplicableUserSource
    {
        protected override string Key => "ApplicableUserCacheController";

        protected override ApplicableUser FetchData()
        {
            // Has no parameters, so there is a single cached record per controller instance.
            return RestUtils.GetItem<ApplicableUser>(CreateClient(UrlConstants.API_URL), UrlConstants.APPLICABLE_USER);
        }

        protected override void UpdateData(Dictionary<string, object> model)
        {
        }

        public ApplicableUserCacheController() : base(900) { }

        public async Task<bool> IsApplicableAsync()
        {
            try
            {
                // The response is ignored and the answer comes only from whether the post throws:
                // it is true on success and false on any exception.
                await RestUtils.SimplePost(CreateClient(UrlConstants.API_URL), UrlConstants.APPLICABLE_USER, null);
                return true;
            }
            catch (RestUtils.BadRequestException ex)
            {
                // Bad requests are only logged, while other exceptions are also sent to Crashes;
                // both give false.
                LocalEnv.Instance.Log.Error("BadRequestException in IsApplicableAsync." + nameof(IsApplicableAsync) + ": " + ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                LocalEnv.Instance.Log.Error("Exception in IsApplicableAsync." + nameof(IsApplicableAsync) + ": " + ex.Message);
                return false;
            }
        }
    }
}
