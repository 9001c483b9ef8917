/*
 * Holds one dialog as read from the dialogs API, with each property bound to its snake_case JSON
 * field by Newtonsoft.Json attributes.
 */
using Newtonsoft.Json;
using velvivan.Constants;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Session;

namespace velvivan.Models.Dialogs;

public class DialogModel
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }
    
    [JsonProperty("image")]
    public string Image { get; set; }
    
    [JsonProperty("image_background_color")]
    public string ImageBackgroundColor { get; set; }
    
    [JsonProperty("screen_name")]
    public string ScreenName { get; set; }
    
    [JsonProperty("navigation_tab")]
    public bool NavigationTab { get; set; }
    
    [JsonProperty("button_text")]
    public string ButtonText { get; set; }
    
    [JsonProperty("instructions_title")]
    public string InstructionsTitle { get; set; }
    
    [JsonProperty("instructions_description")]
    public string InstructionsDescription { get; set; }
    
    [JsonProperty("secondary_button_text")]
    public string SecondaryButtonText { get; set; }
    
    /// <summary>
    /// Typed as object, so it holds whatever JSON the server sends in props, with no fixed shape.
    /// </summary>
    [JsonProperty("props")]
    public object Props { get; set; }
    
    [JsonProperty("is_secondary_button_action")]
    public bool IsSecondaryButtonAction { get; set; }
    
    /// <summary>
    /// Title is used as a composite format string: "Hello, {0}" becomes "Hello, " followed by the
    /// current user's first name. A missing user or name fills {0} with nothing, and a null Title
    /// returns null. It is kept out of JSON.
    /// </summary>
    [JsonIgnore]
    public string TitleWithName => Title == null
        ? null
        : string.Format(Title, LocalEnv.Instance.CurrentSession.User?.FirstName);
}
