/*
 * Maps one walkthrough step from JSON; the colors and the icon stay as the strings the server
 * sends, with no parsing or checks here.
 */
using Newtonsoft.Json;

namespace velvivan.Models.Walkthrough;

public class StepWalkthroughModel
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("background_color")]
    public string BackgroundColor { get; set; }

    [JsonProperty("icon")]
    public string Icon { get; set; }

    [JsonProperty("icon_background_color")]
    public string IconBackgroundColor { get; set; }
}
