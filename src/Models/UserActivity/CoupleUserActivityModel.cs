using Newtonsoft.Json;
using velvivan.Models.Activities;

namespace velvivan.Models.UserActivity
{
    /// <summary>
    /// The partner's side of a user activity: the partner's answer to the same activity.
    /// </summary>
    public class CoupleUserActivityModel
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("is_answered")] public bool IsAnswered { get; set; }
        [JsonProperty("skipped")] public bool Skipped { get; set; }
        [JsonProperty("answer")] public AnswerModel Answer { get; set; }
        [JsonProperty("activity")] public ActivityModel Activity { get; set; }
    }
}
