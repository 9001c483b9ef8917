using System.Collections.Generic;
using Newtonsoft.Json;

namespace velvivan.Models.FeelU
{
    /// <summary>
    /// A mood the user can send to the partner, with the gif urls that illustrate it.
    /// </summary>
    public class FeelUModel
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("title")] public string Title { get; set; }
        [JsonProperty("gifs")] public List<string> Gifs { get; set; }
    }
}
