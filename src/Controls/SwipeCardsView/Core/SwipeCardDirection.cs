/*
 * Swipe directions with one bit each, combinable because the enum is marked Flags.
 */
using System;

namespace velvivan.Controls.SwipeCardsView.Core
{
	/// <summary>
	/// Flags allows combined values; for example, Right | Down is 1 + 8 = 9. Test a single
	/// direction with a bit mask or HasFlag, because None (0) matches no bit.
	/// </summary>
	[Flags]
	public enum SwipeCardDirection
	{
		None = 0,
		Right = 1,
		Left = 2,
		Up = 4,
		Down = 8
	}
}
