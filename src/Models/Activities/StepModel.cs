/*
 * Describes one step of a map, placed by Order, with the ordered topics it contains as
 * StepTopicModel entries.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace velvivan.Models.Activities;

public class StepModel
{
    [JsonProperty("id")]
    public int? Id { get; set; }
    
    [JsonProperty("map")]
    public int? Map { get; set; }
    
    [JsonProperty("order")]
    public int? Order { get; set; }
    
    [JsonProperty("steptopics")]
    public List<StepTopicModel> StepTopics { get; set; }
}
