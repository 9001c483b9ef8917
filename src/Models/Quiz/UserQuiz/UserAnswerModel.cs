/*
 * JSON record of a saved answer, where Answer holds the chosen answer's id.
 */
using Newtonsoft.Json;

namespace velvivan.Models.Quiz.UserQuiz;

public class UserAnswerModel
{
    [JsonProperty("id")] public int? Id { get; set; }

    [JsonProperty("guid")] public string? Guid { get; set; }

    [JsonProperty("answer")] public int? Answer { get; set; }
}
