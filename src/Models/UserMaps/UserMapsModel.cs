using System;
using System.Collections.Generic;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Newtonsoft.Json;
using velvivan.Models.Tip;
using velvivan.Models.UserActivity;

namespace velvivan.Models.UserMaps;

/// <summary>
/// A user's level (map) of a journey, with its activities. PositionInMap and TitleInMap are set by
/// the client; the self-evaluation and coming-soon entries are built locally with Ids 0 and -1.
/// </summary>
public class UserMapsModel
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("map")]
    public MapsModel Map { get; set; }

    [JsonProperty("user_activities")]
    public List<UserActivityModel> UserActivities { get; set; }

    /// <summary>
    /// The partner's user map for the same map; null without a partner.
    /// </summary>
    [JsonProperty("couple_usermap_id")]
    public int? CoupleUsermapId { get; set; }

    /// <summary>
    /// Fraction of the level done, 0 to 1 (1 = completed).
    /// </summary>
    [JsonProperty("progress")]
    public float Progress { get; set; }

    [JsonProperty("is_available")]
    public bool IsAvailable { get; set; }

    [JsonProperty("initialized")]
    public bool Initialized { get; set; }

    [JsonProperty("is_finished")]
    public bool IsFinished { get; set; }

    [JsonProperty("is_max_activity")]
    public bool IsMaxActivity { get; set; }

    [JsonProperty("last_activity_time")]
    public DateTime? LastActivityTime { get; set; }

    [JsonProperty("tip")]
    public TipModel Tip { get; set; }

    [JsonProperty("initial_quiz_available")]
    public bool InitialQuizAvailable { get; set; }

    [JsonProperty("initial_quiz_answered")]
    public bool InitialQuizAnswered { get; set; }

    [JsonProperty("initial_couple_quiz_answered")]
    public bool InitialCoupleQuizAnswered { get; set; }

    [JsonIgnore]
    public int PositionInMap { get; set; }

    [JsonIgnore]
    public string TitleInMap { get; set; }

    /// <summary>
    /// The initial quiz's icon: a circle, grey while the quiz is neither open nor answered.
    /// </summary>
    [JsonIgnore]
    public List<ITransformation> TransformationsInitialQuiz =>
        InitialQuizAvailable || InitialQuizAnswered
            ? [new CircleTransformation()]
            : [new CircleTransformation(), new GrayscaleTransformation()];
}
