/*
 * Places a topic in a step by its numeric id and Order, not by a nested TopicModel.
 */
using Newtonsoft.Json;

namespace velvivan.Models.Activities;

public class StepTopicModel
{
    [JsonProperty("id")]
    public int Id { get; set; }
    
    [JsonProperty("topic")]
    public int? Topic { get; set; }
    
    [JsonProperty("order")]
    public int? Order { get; set; }
}
