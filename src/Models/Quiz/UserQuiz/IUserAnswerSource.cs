/*
 * Creates answers for a quiz id, lists the user's answers with an optional reload, and invalidates
 * the cache.
 */
using Prism.Mvvm;

namespace velvivan.Models.Quiz.UserQuiz
{
	public interface IUserAnswerSource
	{
		Task CreateUserAnswers(AnswerQuizModel answerModel, int quizId);
		Task<IEnumerable<UserAnswerModel>> GetUserAnswers(bool reload = false);
		void InvalidateCache();
	}
}
