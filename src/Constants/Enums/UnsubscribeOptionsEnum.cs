/*
 * Unsubscribe choices: Premium is 0, NoPremium is 1, OnlyTrial is 2.
 */
namespace velvivan.Constants.Enums
{
	public enum UnsubscribeOptionsEnum
	{
		Premium = 0,
		NoPremium,
		OnlyTrial
	}
}
