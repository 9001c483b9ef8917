/*
 * Holds one feed card as the server sends it. ResourceType says which kind of card it is. Only the
 * nested objects that apply to that kind are expected, such as category, post, user map card,
 * topic, user activities or author; the others can arrive null. The string fields after
 * EnumResourceType are display texts for pending, no-pending and promotion states, most in a plain
 * and a special variant, plus the product ids a paywall would use. Count and the flags that are
 * not nullable read as 0 or false when their keys are absent.
 */
using System;
using Newtonsoft.Json;
using velvivan.Constants.Enums;
using velvivan.Models.Activities;
using velvivan.Models.Categories;
using velvivan.Models.Posts;
using velvivan.Models.User;
using velvivan.Models.UserActivity;
using velvivan.Models.UserMaps;

namespace velvivan.Models.Cards;

public class CardModel
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("guid")]
    public string Guid { get; set; }

    /// <summary>
    /// Type carries the card's category and icons; it is separate from ResourceType, which is what
    /// EnumResourceType reads.
    /// </summary>
    [JsonProperty("type")]
    public CardTypeModel Type { get; set; }

    [JsonProperty("is_dark")]
    public bool IsDark { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; }
    
    [JsonProperty("description")]
    public string Description { get; set; }
    
    [JsonProperty("content")]
    public string Content { get; set; }
    
    [JsonProperty("plain_content")]
    public string PlainContent { get; set; }

    [JsonProperty("card_content")]
    public CardContentModel CardContent { get; set; }

    [JsonProperty("preview_content")]
    public string PreviewContent { get; set; }
    
    [JsonProperty("category")]
    public CategoryModel Category { get; set; }
    
    [JsonProperty("user_map_card")]
    public UserMapCardModel UserMapCard { get; set; }
    
    [JsonProperty("post")]
    public PostModel Post { get; set; }
    
    [JsonProperty("duration")]
    public string Duration { get; set; }
    
    [JsonProperty("image")]
    public string Image { get; set; }

    [JsonProperty("special_image")]
    public string SpecialImage { get; set; }

    [JsonProperty("video")]
    public string Video { get; set; }

    [JsonProperty("author")]
    public UserModel Author { get; set; }

    [JsonProperty("author_name")]
    public string AuthorName { get; set; }
    
    [JsonProperty("background")]
    public CardBackgroundModel Background { get; set; }
    
    [JsonProperty("topic")]
    public TopicModel Topic { get; set; }
    
    [JsonProperty("show_question")]
    public bool ShowQuestion { get; set; }
    
    [JsonProperty("show_dialog_to_complete")]
    public bool ShowDialogToComplete { get; set; }
    
    [JsonProperty("shared_activity")]
    public bool SharedActivity { get; set; }
    
    [JsonProperty("user_activity")]
    public UserActivityModel UserActivity { get; set; }
    
    [JsonProperty("couple_user_activity")]
    public UserActivityModel CoupleUserActivity { get; set; }
    
    [JsonProperty("resourcetype")]
    public string ResourceType { get; set; }

    /// <summary>
    /// Unlike ActivityModel, this parses case-insensitively and never throws: null, empty or
    /// unknown text gives null, and "activity" and "Activity" give the same result. A numeric
    /// string such as "3" also parses, to that value, even when no member has it.
    /// </summary>
    [JsonIgnore]
    public CardResourceTypeEnum? EnumResourceType => Enum.TryParse(ResourceType, true, out CardResourceTypeEnum result) ? result : (CardResourceTypeEnum?)null;
    
    /// <summary>
    /// The pending texts (title, button, background) and the no-pending titles are alternative
    /// texts for the same card; the model stores both sets and does not choose between them.
    /// </summary>
    [JsonProperty("title_pending")]
    public string TitlePending { get; set; }
    
    [JsonProperty("button_pending")]
    public string ButtonPending { get; set; }

    [JsonProperty("background_pending")]
    public string BackgroundPending { get; set; }

    [JsonProperty("title_no_pending")]
    public string TitleNoPending { get; set; }

    [JsonProperty("title_alert_no_pending")]
    public string TitleAlertNoPending { get; set; }

    [JsonProperty("button_see_again")]
    public string ButtonSeeAgain { get; set; }

    [JsonProperty("button_navigate")]
    public string ButtonNavigate { get; set; }

    /// <summary>
    /// Each promotion text has a Special counterpart; the model keeps both and leaves the choice to
    /// whatever reads it.
    /// </summary>
    [JsonProperty("promotion_text")]
    public string PromotionText { get; set; }

    [JsonProperty("special_promotion_text")]
    public string SpecialPromotionText { get; set; }

    [JsonProperty("title_promotion")]
    public string TitlePromotion { get; set; }

    [JsonProperty("special_title_promotion")]
    public string SpecialTitlePromotion { get; set; }

    [JsonProperty("content_promotion")]
    public string ContentPromotion { get; set; }

    [JsonProperty("special_content_promotion")]
    public string SpecialContentPromotion { get; set; }

    [JsonProperty("button_text")]
    public string ButtonText { get; set; }

    [JsonProperty("special_button_text")]
    public string SpecialButtonText { get; set; }

    [JsonProperty("description_paywall")]
    public string DescriptionPaywall { get; set; }

    [JsonProperty("special_description_paywall")]
    public string SpecialDescriptionPaywall { get; set; }

    [JsonProperty("discount_text")]
    public string DiscountText { get; set; }

    [JsonProperty("product_id")]
    public string ProductId { get; set; }

    [JsonProperty("product_id_base")]
    public string ProductIdBase { get; set; }

    [JsonProperty("count")]
    public int Count { get; set; }
}
