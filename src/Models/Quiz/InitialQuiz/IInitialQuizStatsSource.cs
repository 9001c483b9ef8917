/*
 * Loads the initial quiz statistics with an optional reload, and invalidates the cache.
 */
using Prism.Mvvm;

namespace velvivan.Models.Quiz.InitialQuiz
{
	public interface IInitialQuizStatsSource
	{
		Task<InitialQuizStatsModel> Get(bool reload = false);
		void InvalidateCache();
	}
}
