/*
 * Account deletion choices numbered from 0, with Others last at 4.
 */
namespace velvivan.Constants.Enums
{
	public enum DeleteAccountTypeEnum
	{
		NotWhatExpected = 0,
		NotSatisfiedTheContent,
		CoupleNotPlay,
		AnnotAffordTheSubscription,
		Others
	}
}
