/*
 * Animation kinds: None is 0, followed by Beat, Fade and the two shake directions.
 */
namespace velvivan.Libraries.Skeleton.Animations
{
	public enum AnimationTypes
	{
		None,
		Beat,
		Fade,
		VerticalShake,
		HorizontalShake
	}
}
