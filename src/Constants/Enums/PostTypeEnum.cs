/*
 * Post kinds numbered from 1, from Pill to Quiz at 4; 0 has no member.
 */
namespace velvivan.Constants.Enums
{
	public enum PostTypeEnum
	{
		Pill = 1,
		Video,
		Podcast,
		Quiz
	}
}
