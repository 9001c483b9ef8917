/*
 * Loads the questions for a category id, and sends the answers for that category as a field
 * dictionary.
 */
using Prism.Mvvm;
using System.Collections.Generic;

namespace velvivan.Models.SelfEvaluation
{
	public interface ISelfEvaluationSources
	{
		Task<IEnumerable<Quiz.QuizQuestionModel>> GetQuestionsAsync(int categoryId);
		Task SendAnswers(int categoryId, Dictionary<string, object> model);
	}
}
