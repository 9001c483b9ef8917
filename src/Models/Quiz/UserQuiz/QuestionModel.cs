/*
 * Deserializes one quiz question with its id, guid, name and optional list of answer choices.
 */
using Newtonsoft.Json;

namespace velvivan.Models.Quiz.UserQuiz;

public class QuestionModel
{
    [JsonProperty("id")] public int? Id { get; set; }

    [JsonProperty("guid")] public string? Guid { get; set; }

    [JsonProperty("name")] public string? Name { get; set; }
    
    [JsonProperty("answers")] public List<AnswerQuizModel>? Answers { get; set; }
}
