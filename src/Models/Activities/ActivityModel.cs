/*
 * Holds one activity as the server sends it and works out the text and controls the screen shows
 * from it. ResourceType names the activity kind. EnumResourceType turns it into a TopicEnum, which
 * CoupleQuestionWithName and IsSendButton branch on. The three name properties put a name into the
 * {0} placeholder of a question template. They read the current session user on every get, so
 * their result follows whoever is signed in.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Session;

namespace velvivan.Models.Activities;

public class ActivityModel
{
    [JsonProperty("id")]
    public int? Id { get; set; }

    [JsonProperty("category")]
    public int? Category { get; set; }

    [JsonProperty("topic")]
    public TopicModel Topic { get; set; }

    [JsonProperty("question")]
    public string Question { get; set; }

    [JsonProperty("couple_question")]
    public string CoupleQuestion { get; set; }
    
    [JsonProperty("feels")]
    public int? Feels { get; set; }
    
    [JsonProperty("feels_to_skip")]
    public int? FeelsToSkip { get; set; }
    
    [JsonProperty("options")]
    public List<OptionsModel> Options { get; set; }
    
    [JsonProperty("options_resources")]
    public List<OptionsResource> OptionsResource { get; set; }
    
    [JsonProperty("layout_type")]
    public LayoutTypeEnum? LayoutType { get; set; }
    
    [JsonProperty("layout_option_type")]
    public LayoutOptionTypeEnum? LayoutOptionType { get; set; }

    [JsonProperty("resourcetype")]
    public string ResourceType { get; set; }
    
    /// <summary>
    /// Enum.Parse here is case-sensitive and throws when ResourceType names no TopicEnum member;
    /// only a null ResourceType gives null.
    /// </summary>
    [JsonIgnore]
    public TopicEnum? EnumResourceType => ResourceType != null ? (TopicEnum)Enum.Parse(typeof(TopicEnum), ResourceType) : (TopicEnum?)null;

    [JsonIgnore]
    public string QuestionWithName
    {
        get
        {
            if (Question == null) return Question;
            var currentUser = LocalEnv.Instance.CurrentSession.User;

            // A missing session user, or a user not in a couple, gets the translated YourPartner
            // text instead of a name. A couple with no CoupleInfo passes a null name, which
            // string.Format writes as empty.
            return currentUser is { IsCouple: true } 
                ? string.Format(Question, currentUser.CoupleInfo?.FirstName) 
                : string.Format(Question, Translate.Text("YourPartner"));
        }
    }

    [JsonIgnore]
    public string QuestionAnsweredWithName
    {
        get
        {
            if (Question == null) return Question;
            var currentUser = LocalEnv.Instance.CurrentSession.User;

            // Fills the same template as QuestionWithName, but with the user's own first name or
            // the translated Your text.
            return currentUser is { IsCouple: true } 
                ? string.Format(Question, currentUser.FirstName) 
                : string.Format(Question, Translate.Text("Your"));
        }
    }

    [JsonIgnore]
    public string CoupleQuestionWithName
    {
        get
        {
            // Only the individual select-and-match kind uses CoupleQuestion; every other kind
            // reuses Question. There is no translated fallback here, so a missing partner leaves
            // the placeholder empty.
            if (EnumResourceType == TopicEnum.ActivitySelectAndMatchIndividual)
            {
                return CoupleQuestion != null
                    ? string.Format(CoupleQuestion, LocalEnv.Instance.CurrentSession.User?.CoupleInfo?.FirstName)
                    : CoupleQuestion;
            }

            return Question != null
                ? string.Format(Question, LocalEnv.Instance.CurrentSession.User?.CoupleInfo?.FirstName)
                : Question;
        }
    }

    [JsonIgnore]
    public bool IsSendButton
    {
        get
        {
            List<TopicEnum> notShowSend = new()
                {
                    TopicEnum.ActivityComplete,
                    TopicEnum.ActivitySelectAndComplete,
                    TopicEnum.ActivitySelectAndCompleteRandom,
                };

            // Returns false when ResourceType is null or names one of the three complete kinds
            // listed above; any other kind shows the send button.
            return EnumResourceType != null && !notShowSend.Contains((TopicEnum)EnumResourceType);
        }
    }
    
    [JsonIgnore]
    public bool? IsBusy { get; set; }
    
    [JsonProperty("time_to_answer")]
    public int? TimeToAnswer { get; set; }
    
    [JsonProperty("options_categories")]
    public List<OptionsCategories> OptionsCategories { get; set; }
}
