/*
 * JSON model of one quiz result, with a name and separate tip texts for the individual and for the
 * couple.
 */
using Newtonsoft.Json;

namespace velvivan.Models.Quiz.UserQuiz;

public class QuizResultModel
{
    [JsonProperty("id")] public int? Id { get; set; }

    [JsonProperty("guid")] public string Guid { get; set; }

    [JsonProperty("name")] public string Name { get; set; }

    [JsonProperty("tip")] public string Tip { get; set; }

    [JsonProperty("couple_tip")] public string CoupleTip { get; set; }
}
