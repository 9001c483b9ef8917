/*
 * Drag stages. Start is 0 and the other values are the distinct bits 1, 2, 4 and 8.
 */
namespace velvivan.Controls.SwipeCardsView.Core
{
	public enum DraggingCardPosition
	{
		Start = 0,
		UnderThreshold = 1,
		OverThreshold = 2,
		/// <summary>
		/// Numbering skips 3 and continues with the next bits, 4 and 8.
		/// </summary>
		FinishedUnderThreshold = 4,
		FinishedOverThreshold = 8
	}
}
