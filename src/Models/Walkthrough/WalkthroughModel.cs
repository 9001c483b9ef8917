/*
 * Maps one walkthrough from JSON, with its steps under step_walkthrough; the list stays null when
 * that key is missing, as the property has no initializer.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using velvivan.Constants.Enums;

namespace velvivan.Models.Walkthrough;

public class WalkthroughModel
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; }
    
    [JsonProperty("description")]
    public string Description { get; set; }
    
    [JsonProperty("button_text")]
    public string ButtonText { get; set; }
    
    [JsonProperty("step_walkthrough")]
    public List<StepWalkthroughModel> StepWalkthrough { get; set; }
    
}
