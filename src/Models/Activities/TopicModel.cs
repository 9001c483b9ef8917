/*
 * Describes an activity topic for display: name, description, image, a light and a dark icon,
 * reminder text and whether it is premium.
 */
using Newtonsoft.Json;

namespace velvivan.Models.Activities;

public class TopicModel
{
    [JsonProperty("id")]
    public int? Id { get; set; }
    
    [JsonProperty("activity_type")]
    public int? ActivityType { get; set; }
    
    [JsonProperty("name")]
    public string Name { get; set; }
    
    [JsonProperty("description")]
    public string Description { get; set; }
    
    [JsonProperty("image")]
    public string Image { get; set; }
    
    [JsonProperty("light_icon")]
    public string LightIcon { get; set; }
    
    [JsonProperty("dark_icon")]
    public string DarkIcon { get; set; }
    
    [JsonProperty("remind_notification")]
    public string RemindNotification { get; set; }
    
    /// <summary>
    /// Not nullable, so a topic whose JSON lacks the key counts as not premium.
    /// </summary>
    [JsonProperty("premium")]
    public bool Premium { get; set; }
}
