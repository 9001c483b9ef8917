/*
 * Four layout directions along two axes; RightToLeft is 0 and is the default.
 */
namespace velvivan.Controls.CardView.Core
{
	public enum CardLayoutDirection
	{
		RightToLeft,
		LeftToRight,
		UpToDown,
		DownToUp
	}
}
