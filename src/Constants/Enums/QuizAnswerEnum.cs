/*
 * An agreement scale in which a higher number means stronger agreement, from 1 to 5; NoAnswer is
 * 0.
 */
namespace velvivan.Constants.Enums
{
	public enum QuizAnswerEnum
	{
		NoAnswer = 0,
		/// <summary>
		/// The members are listed from high to low, but each value is explicit, so their order in
		/// the list has no effect.
		/// </summary>
		StronglyAgree = 5,
		Agree = 4,
		Neutral = 3,
		Disagree = 2,
		StronglyDisagree = 1
	}
}
