/*
 * Data holder for a tip read from JSON: a non-nullable id, an optional category, a title and a
 * description.
 */
using Newtonsoft.Json;

namespace velvivan.Models.Tip
{
    public class TipModel
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("category")] public int? Category { get; set; }
        [JsonProperty("title")] public string Title { get; set; }
        [JsonProperty("description")] public string Description { get; set; }
    }
}
