/*
 * The side a chat entry sits on: Left is 0, Right is 1.
 */
namespace velvivan.Constants.Enums
{
	public enum ChatDirectionEnum
	{
		Left,
		Right
	}
}
