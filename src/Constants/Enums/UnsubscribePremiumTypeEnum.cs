/*
 * Unsubscribe choices numbered from 0, with Others last at 4.
 */
namespace velvivan.Constants.Enums
{
	public enum UnsubscribePremiumTypeEnum
	{
		NoSatisfiedContend = 0,
		NotNewsToContinue,
		PriceHigh,
		CoupleNotContinue,
		Others
	}
}
