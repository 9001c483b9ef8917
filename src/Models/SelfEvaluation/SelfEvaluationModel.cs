/*
 * Holds a self-evaluation as deserialized from JSON: an optional id, a name, and its questions as
 * quiz question models.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using velvivan.Models.Quiz;

namespace velvivan.Models.SelfEvaluation;

public class SelfEvaluationModel
{
    [JsonProperty("id")] public int? Id { get; set; }
    [JsonProperty("name")] public string Name { get; set; }
    [JsonProperty("activities")] public List<QuizQuestionModel> Activities { get; set; }
}
