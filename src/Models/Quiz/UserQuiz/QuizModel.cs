/*
 * JSON model of a quiz definition. It holds the texts shown to the user, including the message
 * used to confirm a restart, the list of its questions and the list of quiz results it defines.
 */
using Newtonsoft.Json;

namespace velvivan.Models.Quiz.UserQuiz;

public class QuizModel
{
    [JsonProperty("id")] public int Id { get; set; }

    [JsonProperty("guid")] public string Guid { get; set; }

    [JsonProperty("name")] public string Name { get; set; }

    [JsonProperty("description")] public string Description { get; set; }

    [JsonProperty("instructions")] public string Instructions { get; set; }
    
    [JsonProperty("confirm_restart_message")] public string ConfirmRestartMessage { get; set; }

    [JsonProperty("questions")] public List<QuestionModel> Questions { get; set; }

    [JsonProperty("quiz_results")] public List<QuizResultModel> QuizResults { get; set; }
}
