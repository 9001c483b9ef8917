/*
 * Fetches the user's modal notifications and deletes one by id, with the list cached by the base
 * CacheItemController under a fixed key. Get works like the in-app list: it calls Invalidate only
 * on reload, runs GetData on a pool thread, and returns an empty list on failure. Delete calls the
 * API directly and leaves the cached list untouched, so a fresh list after deleting needs
 * InvalidateCache or Get with reload. UserModalNotificationModel is the deserialized item, and its
 * formatted properties fill the modal's text templates from the props dictionaries.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using velvivan.Constants;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;

namespace velvivan.Models.Notification
{
    public class UserModalNotificationCacheController : CacheItemController<IEnumerable<UserModalNotificationModel>>, IUserModalNotificationSources
    {
        public UserModalNotificationCacheController() : base(900)
        {
        }

        protected override string Key => $"UserModalNotificationCacheController";

        protected override IEnumerable<UserModalNotificationModel>? FetchData()
        {
            return RestUtils.GetItems<UserModalNotificationModel>(
                RestApi.CreateClient(UrlConstants.API_URL),
                UrlConstants.USER_MODAL_NOTIFICATIONS,
                1
            );
        }

        protected override void UpdateData(Dictionary<string, object> model)
        {
        }

        public async Task<IEnumerable<UserModalNotificationModel>> Get(bool reload = false)
        {
            try
            {
                if (reload)
                {
                    Invalidate();
                }

                return await Task.Run(GetData);
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error($"BadRequestException in UserModalNotificationCacheController Get: {e.Message}");
                return new List<UserModalNotificationModel>();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error($"Exception in UserModalNotificationCacheController Get: {e.Message}");
                return new List<UserModalNotificationModel>();
            }
        }

        /// <summary>
        /// Passes DeleteAsync's result straight through. A false result also stands for any caught
        /// exception, which is logged.
        /// </summary>
        public async Task<bool> Delete(int id)
        {
            try
            {
                return await RestUtils.DeleteAsync(
                    RestApi.CreateClient(),
                    string.Format(UrlConstants.USER_MODAL_NOTIFICATION, id));
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error($"BadRequestException in UserModalNotificationCacheController Delete: {e.Message}");
                return false;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error($"Exception in UserModalNotificationCacheController Delete: {e.Message}");
                return false;
            }
        }

        public void InvalidateCache()
        {
            Invalidate();
        }
    }

    /// <summary>
    /// One modal notification as the API returns it. The snake_case JSON names map to the
    /// properties through JsonProperty.
    /// </summary>
    public class UserModalNotificationModel
    {
        [JsonProperty("id")] public int Id { get; set; }

        [JsonProperty("guid")] public string Guid { get; set; }
        
        [JsonProperty("modal_notification")] public ModalNotificationModel ModalNotification { get; set; }

        /// <summary>
        /// Values substituted into the title template. Both button texts also take their values
        /// from this dictionary, not from DescriptionProps.
        /// </summary>
        [JsonProperty("title_props")] public Dictionary<string, object> TitleProps { get; set; }

        [JsonProperty("description_props")] public Dictionary<string, object> DescriptionProps { get; set; }

        /// <summary>
        /// Null unless both the template and its props are present; otherwise
        /// Utils.FormatFromDictionary fills the Title template from TitleProps. JsonIgnore keeps
        /// these computed values out of serialization.
        /// </summary>
        [JsonIgnore] public string TitleFormatted => ModalNotification?.Title != null && TitleProps != null
            ? Utils.FormatFromDictionary(ModalNotification.Title, TitleProps) : null;

        /// <summary>
        /// Follows the same rule as the title but pairs Description with DescriptionProps, so a
        /// null DescriptionProps gives null even when the title can be formatted.
        /// </summary>
        [JsonIgnore] public string DescriptionFormatted => ModalNotification?.Description != null && DescriptionProps != null
            ? Utils.FormatFromDictionary(ModalNotification.Description, DescriptionProps) : null;

        [JsonIgnore] public string ButtonTextPrimaryFormatted => ModalNotification?.ButtonTextPrimary != null && TitleProps != null
            ? Utils.FormatFromDictionary(ModalNotification.ButtonTextPrimary, TitleProps) : null;
        
        [JsonIgnore] public string ButtonTextSecondaryFormatted => ModalNotification?.ButtonTextSecondary != null && TitleProps != null
            ? Utils.FormatFromDictionary(ModalNotification.ButtonTextSecondary, TitleProps) : null;
    }
}
