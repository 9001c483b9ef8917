/*
 * Deserializes the initial quiz statistics and pairs each category with its couple quiz score for
 * display.
 */
using Newtonsoft.Json;
using velvivan.Models.Categories;

namespace velvivan.Models.Quiz.InitialQuiz;

public class InitialQuizStatsModel
{
    [JsonProperty("iq_available")] public bool IqAvailable { get; set; }
    [JsonProperty("couple_iq_available")] public bool CoupleIqAvailable { get; set; }
    [JsonProperty("categories")] public List<CategoryModel> Categories { get; set; }
    [JsonProperty("couple_quizzes")] public List<CoupleQuizModel> CoupleQuizzes { get; set; }
    [JsonProperty("total_questions")] public int TotalQuestions { get; set; }

    [JsonIgnore]
    public List<CategoryModel> CoupleQuizzesFormatted
    {
        get
        {
            // Without categories there is nothing to pair, so null is passed through.
            if (this.Categories == null)
                return this.Categories;
            var result = new List<CategoryModel>();
            // Each category object is changed in place, so the CoupleQuiz set here also shows up
            // through Categories.
            foreach (var category in this.Categories) 
            {
                if (this.CoupleQuizzes == null)
                {
                    // A placeholder with Value 0 makes the category show the no-data color.
                    category.CoupleQuiz = new CoupleQuizModel()
                    {
                        Value = 0
                    };
                } else
                {
                    // Find returns the first quiz whose Category equals the category Id, or null
                    // if none matches; for example, a category with Id 3 gets the quiz with
                    // Category 3.
                    category.CoupleQuiz = this.CoupleQuizzes.Find(x => x.Category == category.Id);
                }
                result.Add(category);
            }
            return result;
        }
    }
}
