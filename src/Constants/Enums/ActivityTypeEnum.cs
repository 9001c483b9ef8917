/*
 * Enumerates activity kinds by fixed integer codes. Every member has an explicit number, so
 * reordering members keeps their values, and no member has the code 15 or 18.
 */
namespace velvivan.Constants.Enums
{
	public enum ActivityTypeEnum
	{
		ActivityComplete = 0,
		ActivitySelect = 1,
		ActivitySelectAndComplete = 2,
		ActivitySelectAndMatchIndividual = 3,
		ActivitySelectAndMatchRelationship = 4,
		ActivitySelectAndCompleteRandom = 5,
		ActivitySelectRandom = 6,
		ActivitySelectAndMatch = 7,
		ActivitySurprise = 8,
		ActivityChallenge = 9,
		ActivitySelectMultipleCategorized = 10,
		ActivitySelectMultipleRandom = 11,
		ActivityWish = 12,
		ActivityTruthOrDare = 13,
		ActivityDare = 14,
		/// <summary>
		/// The numbering jumps from 14 to 16 here and from 17 to 19 below, so a member's code does
		/// not match its position in the list.
		/// </summary>
		ActivitySelectRandomOrCreateCustomOption = 16,
		ActivitySpeedCall = 17,
		ActivityCompleteShared = 19,
		ActivitySelectRandomCoupon = 20
	}
}
