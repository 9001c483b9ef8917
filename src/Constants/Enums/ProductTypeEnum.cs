/*
 * Product kinds. InAppPurchase is pinned to 0 and the rest follow by position, ending with
 * RouletteGenericActivity at 10.
 */
namespace velvivan.Constants.Enums
{
	public enum ProductTypeEnum
	{
		InAppPurchase = 0,
		Subscription,
		Advertising,
		Daily,
		RouletteFeels,
		RouletteSpin,
		RouletteNoAward,
		RouletteActivityPremium,
		PremiumActivity,
		RouletteFeelu,
		RouletteGenericActivity
	}
}
