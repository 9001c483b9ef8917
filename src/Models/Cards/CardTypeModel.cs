/*
 * Describes a card's type: a title, the id of the card category it belongs to, and a light and a
 * dark icon.
 */
using Newtonsoft.Json;

namespace velvivan.Models.Cards;

public class CardTypeModel
{
    [JsonProperty("id")]
    public int Id { get; set; }
    
    [JsonProperty("title")]
    public string Title { get; set; }
    
    [JsonProperty("card_category")]
    public int CardCategory { get; set; }
    
    [JsonProperty("light_icon")]
    public string LightIcon { get; set; }
    
    [JsonProperty("dark_icon")]
    public string DarkIcon { get; set; }
}
