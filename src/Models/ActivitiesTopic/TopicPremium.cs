using Newtonsoft.Json;
using velvivan.Constants.Enums;

namespace velvivan.Models.ActivitiesTopic;

/// <summary>
/// Topic of a premium activity (e.g. the truth and the dare of a truth-or-dare topic).
/// </summary>
public class TopicPremium
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("activity_type")]
    public ActivityTypeEnum ActivityType { get; set; }

    [JsonProperty("image")]
    public string Image { get; set; }

    [JsonProperty("light_icon")]
    public string LightIcon { get; set; }
}
