/*
 * Starts or stops an animation on a given BindableObject.
 */
namespace velvivan.Libraries.Skeleton.Animations
{
	public interface IAnimation
	{
		void Start(BindableObject bindable);
		void Stop(BindableObject bindable);
	}
}
