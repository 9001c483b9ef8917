/*
 * Subscription kinds. None is -1, so the default value 0 means Original, not None.
 */
namespace velvivan.Constants.Enums
{
	public enum SubscriptionTypeEnum
	{
		None = -1,
		Original = 0,
		Annual = 1,
		Activities = 2,
		Charity = 3,
		Promotion = 4,
		SpecialPromotion = 5,
		/// <summary>
		/// Promo and SpecialPromo are aliases sharing the values 4 and 5, so converting either
		/// value to text yields one of the two names.
		/// </summary>
		Promo = Promotion,
		SpecialPromo = SpecialPromotion
	}
}
