/*
 * Topic kinds numbered by position, from ActivityBase at 0 to ActivitySelectRandomCoupon at 18.
 * Many members share names with ActivityTypeEnum but have different numbers; for example,
 * ActivitySelect is 2 here and 1 there. Casting a value from one enum to the other therefore lands
 * on a different member.
 */
namespace velvivan.Constants.Enums
{
	public enum TopicEnum
	{
		ActivityBase = 0,

		ActivityComplete,

		ActivitySelect,

		ActivitySelectRandom,

		ActivitySelectAndComplete,

		ActivitySelectAndCompleteRandom,

		ActivitySelectAndMatch,

		ActivitySelectAndMatchIndividual,

		ActivitySelectAndMatchRelationship,

		ActivitySurprise,

		ActivityChallenge,

		ActivitySelectMultipleCategorized,

		ActivitySelectMultipleRandom,

		ActivityWish,

		ActivityDare,

		ActivitySelectRandomOrCreteCustomOption,

		ActivitySpeedCall,

		ActivitySelfEvaluation,

		ActivitySelectRandomCoupon
	}
}
