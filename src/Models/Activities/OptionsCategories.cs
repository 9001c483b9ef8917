/*
 * Groups activity options under a named category; Options is kept out of JSON, so it stays null
 * until code fills it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace velvivan.Models.Activities;

public class OptionsCategories
{
    [JsonProperty("id")]
    public int? Id { get; set; }
    
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonIgnore]
    public List<OptionsModel> Options { get; set; }
}
