/*
 * Tests SwipeCardDirection values as bit flags using a bitwise AND, so a combined value such as
 * Left | Up makes both IsLeft and IsUp return true. Each single-direction check is a fixed-flag
 * case of IsSupported.
 */
namespace velvivan.Controls.SwipeCardsView
{
    using velvivan.Controls.SwipeCardsView.Core;

    public static class SwipeCardDirectionExtensions
    {
        public static bool IsLeft(this SwipeCardDirection self)
        {
            return (self & SwipeCardDirection.Left) == SwipeCardDirection.Left;
        }

        public static bool IsRight(this SwipeCardDirection self)
        {
            return (self & SwipeCardDirection.Right) == SwipeCardDirection.Right;
        }

        public static bool IsUp(this SwipeCardDirection self)
        {
            return (self & SwipeCardDirection.Up) == SwipeCardDirection.Up;
        }

        public static bool IsDown(this SwipeCardDirection self)
        {
            return (self & SwipeCardDirection.Down) == SwipeCardDirection.Down;
        }

        public static bool IsSupported(this SwipeCardDirection self, SwipeCardDirection other)
        {
            // Returns true only when every bit set in other is also set in self; if other has no
            // bits set, the result is always true.
            return (self & other) == other;
        }
    }
}
