/*
 * JSON shape for a card's text, read from the "title", "description" and "button" keys.
 */
using Newtonsoft.Json;

namespace velvivan.Models.Cards
{
    public class CardContentModel
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("button")]
        public string Button { get; set; }
    }
}
