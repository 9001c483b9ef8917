/*
 * Event kinds numbered by position, from Analysis at 0 to Post at 6.
 */
namespace velvivan.Constants.Enums
{
	public enum EventTypeEnum
	{
		Analysis,
		Learning,
		Inspiration,
		Participation,
		Compromise,
		Map,
		Post
	}
}
