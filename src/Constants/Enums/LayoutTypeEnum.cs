/*
 * Two layouts. List is 0 and is therefore the default, and Grid is 1.
 */
namespace velvivan.Constants.Enums
{
	public enum LayoutTypeEnum
	{
		List,
		Grid
	}
}
