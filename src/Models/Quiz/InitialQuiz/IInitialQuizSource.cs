/*
 * Loads the initial quiz questions, submits a response as a field dictionary, and invalidates the
 * cache.
 */
using Prism.Mvvm;

namespace velvivan.Models.Quiz.InitialQuiz
{
	public interface IInitialQuizSource
	{
		Task<IEnumerable<QuizQuestionModel>> Get(bool reload = false);
		Task<bool> Respond(Dictionary<string, object> model);
		void InvalidateCache();
	}
}
