/*
 * Answers asynchronously, taking no arguments, whether the promotion is applicable.
 */
using Prism.Mvvm;

namespace velvivan.Models.Promotions
{
	public interface IApplicableUserSource
	{
		Task<bool> IsApplicableAsync();
	}
}
