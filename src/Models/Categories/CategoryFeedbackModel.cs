/*
 * A category feedback entry read from JSON, whose id is null when absent.
 */
using Newtonsoft.Json;

namespace velvivan.Models.Categories
{
    public class CategoryFeedbackModel
    {
        [JsonProperty("id")]
        public int? Id { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }
    }
}
