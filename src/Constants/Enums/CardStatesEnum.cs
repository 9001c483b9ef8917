/*
 * Card progress states, from NotSeen at 0 through Seen, Discarded and PartialCompleted to
 * Completed at 4.
 */
namespace velvivan.Constants.Enums
{
	public enum CardStatesEnum
	{
		NotSeen = 0,
		Seen,
		Discarded,
		PartialCompleted,
		Completed
	}
}
