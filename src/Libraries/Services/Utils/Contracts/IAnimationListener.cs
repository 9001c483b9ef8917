/*
 * Playback controls for an animation: play, pause, stop and restart.
 */
namespace velvivan.Libraries.Services.Utils.Contracts;

public interface IAnimationListener
{
	void Play();

	void Pause();

	void Stop();

	void Restart();
}
