/*
 * Carries a user's answer to an activity in both directions, mapped to the server's snake_case
 * keys: selected options for this user and for the couple, free text, rating, like and completion
 * flags. Only Like raises PropertyChanged, and it does so on every set, even when the value has
 * not changed; the other properties notify nothing. OptionNameUser turns a selected option into a
 * display name for the relationship kind of select-and-match answer.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using velvivan.Libraries.Session;

namespace velvivan.Models.Activities;

public class AnswerModel : INotifyPropertyChanged
{
    [JsonProperty("response")]
    public string Response { get; set; }
    
    [JsonProperty("selected_option")]
    public int? SelectedOption { get; set; }
    
    [JsonProperty("selected_options")]
    public List<int> SelectedOptions { get; set; }
    
    [JsonProperty("option_resource")]
    public int? SelectedOptionResource { get; set; }
    
    [JsonProperty("couple_selected_option")]
    public int? CoupleSelectedOption { get; set; }
    
    [JsonProperty("couple_selected_options")]
    public List<int> CoupleSelectedOptions { get; set; }
    
    /// <summary>
    /// Not nullable, so a missing key reads as 0 and serialization always writes a number.
    /// </summary>
    [JsonProperty("couple_user_activity")]
    public int CoupleUserActivity { get; set; }
    
    [JsonProperty("accepted")]
    public bool? Accepted { get; set; }

    private bool? _like;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Notifies, so a heart bound to it shows the like once the server has taken it.
    /// </summary>
    [JsonProperty("like")]
    public bool? Like { get => _like; set { _like = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Like))); } }
    
    [JsonProperty("rating")]
    public int? Rating { get; set; }
    
    [JsonProperty("reject_detail")]
    public string RejectDetail { get; set; }

    [JsonProperty("completed")]
    public bool Completed { get; set; }

    [JsonProperty("resourcetype")]
    public string ResourceType { get; set; }

    [JsonProperty("couple_wish_response")]
    public string CoupleWishResponse { get; set; }
    
    [JsonProperty("custom_option")]
    public string CustomOption { get; set; }
    
    [JsonProperty("match_percentage")]
    public float? MatchPercentage { get; set; }

    [JsonIgnore]
    public string OptionNameUser
    {
        get
        {
            // For this kind the selected option holds a user id. A match with the current user
            // returns their first name, and a match with the partner's id returns CoupleName.
            // Anything else, or no session user, returns null.
            if (ResourceType != "AnswerSelectAndMatchRelationship" || SelectedOption == null) return null;
            var user = LocalEnv.Instance.CurrentSession.User;
            if (user?.Id == SelectedOption)
                return user.FirstName;
                
            return user?.CoupleInfo?.Id == SelectedOption ? user.CoupleName : null;
        }
    }
}
