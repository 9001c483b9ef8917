/*
 * Loads cards asynchronously and provides a separate method to invalidate cached cards.
 */
using Prism.Mvvm;
using velvivan.Constants.Enums;

namespace velvivan.Models.Cards
{
	public interface ICardSources
	{
		Task<IEnumerable<CardModel>> GetCards();
		void InvalidateCache();
	}
}
