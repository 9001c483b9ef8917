/*
 * Pairs an option with an activity and two image strings; Activity is a field, not a property, yet
 * JsonProperty still maps it.
 */
using Newtonsoft.Json;

namespace velvivan.Models.Activities;

public class OptionsResource
{
    [JsonProperty("id")]
    public int? Id { get; set; }
    
    [JsonProperty("activity")]
    public  ActivityModel Activity;

    [JsonProperty("coupon_image")]
    public string CouponImage { get; set; }

    [JsonProperty("background_image")] 
    public string BackgroundImage { get; set; }
}
