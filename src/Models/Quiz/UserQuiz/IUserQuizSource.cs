/*
 * GetAndCrate and Delete are both keyed by a post id, not by a quiz id.
 */
using Prism.Mvvm;

namespace velvivan.Models.Quiz.UserQuiz
{
	public interface IUserQuizSource
	{
		Task<UserQuizModel> GetAndCrate(int postId);
		Task<bool> Delete(int postId);
		void InvalidateCache();
	}
}
