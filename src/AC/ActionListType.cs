/*
 * Two modes for an action list, pausing gameplay or running in background.
 */
namespace AC
{
	public enum ActionListType
	{
		PauseGameplay,
		RunInBackground
	}
}
