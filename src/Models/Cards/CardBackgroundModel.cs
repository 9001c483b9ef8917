/*
 * JSON shape for a card's background, read from the "image" and "color" keys with Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace velvivan.Models.Cards
{
    public class CardBackgroundModel
    {
        [JsonProperty("image")]
        public string Image { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }
    }
}
