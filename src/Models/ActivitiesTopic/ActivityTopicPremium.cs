/*
 * Describes a topic entry within a category, with its access state (new, active, locked,
 * available), its cost in feels and the user activities tied to it. Numbers and flags that are not
 * nullable read as 0 or false when their key is missing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace velvivan.Models.ActivitiesTopic;

public class ActivityTopicPremium
{
    [JsonProperty("id")]
    public int Id { get; set; }
    
    [JsonProperty("category")]
    public int Category { get; set; }
    
    [JsonProperty("topic")]
    public TopicPremium Topic { get; set; }
    
    [JsonProperty("new")]
    public bool New { get; set; }
    
    [JsonProperty("active")]
    public bool Active { get; set; }
    
    [JsonProperty("locked")]
    public bool Locked { get; set; }
    
    [JsonProperty("feels")]
    public int Feels { get; set; }
    
    [JsonProperty("user_activity_id")]
    public int? UserActivityId { get; set; }
    
    [JsonProperty("topics")]
    public List<TopicPremium> Topics { get; set; }
    
    [JsonProperty("user_activities")]
    public List<int> UserActivities { get; set; }
    
    [JsonProperty("available")]
    public bool Available { get; set; }
    
    /// <summary>
    /// DefaultValue is metadata only: a new instance still starts with IsBusy false, and JsonIgnore
    /// keeps it out of JSON.
    /// </summary>
    [JsonIgnore, System.ComponentModel.DefaultValue(true)]
    public bool IsBusy { get; set; }
}
