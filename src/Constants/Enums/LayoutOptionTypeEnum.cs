/*
 * Option layouts numbered by position: Text 0, Image 1, Mix 2.
 */
namespace velvivan.Constants.Enums
{
	public enum LayoutOptionTypeEnum
	{
		Text,
		Image,
		Mix
	}
}
