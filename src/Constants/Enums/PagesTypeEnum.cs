/*
 * Page kinds numbered by position, from Name at 0 to Detail at 7.
 */
namespace velvivan.Constants.Enums
{
	public enum PagesTypeEnum
	{
		Name,
		Avatar,
		DateOfBirth,
		Gender,
		RelationshipStatus,
		Options,
		Images,
		Detail
	}
}
