/*
 * JSON model of a user's run of a quiz. It embeds the full quiz definition and completion flags
 * for the user and for the couple. It also holds each side's result and each side's list of
 * statistics.
 */
using Newtonsoft.Json;

namespace velvivan.Models.Quiz.UserQuiz;

public class UserQuizModel
{
    [JsonProperty("id")] public int? Id { get; set; }

    [JsonProperty("guid")] public string Guid { get; set; }

    [JsonProperty("quiz")] public QuizModel Quiz { get; set; }

    [JsonProperty("is_completed")] public bool IsCompleted { get; set; }

    [JsonProperty("is_completed_couple")] public bool IsCompletedCouple { get; set; }

    [JsonProperty("quiz_result")] public QuizResultModel QuizResult { get; set; }

    [JsonProperty("couple_quiz_result")] public QuizResultModel CoupleQuizResult { get; set; }

    [JsonProperty("stats_results")] public List<UserQuizStatModel> StatsResults { get; set; }

    [JsonProperty("couple_stats_results")] public List<UserQuizStatModel> CoupleStatsResults { get; set; }
}
