using Newtonsoft.Json;

namespace velvivan.Models.UserActivity
{
    /// <summary>
    /// An activity the partner answered, shown once in the daily cards; Seen is set when shown.
    /// </summary>
    public class DailyCoupleUserActivityModel
    {
        [JsonProperty("seen")] public bool Seen { get; set; }
        [JsonProperty("user_activity")] public UserActivityModel UserActivity { get; set; }
    }
}
