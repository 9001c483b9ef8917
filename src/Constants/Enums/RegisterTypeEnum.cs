/*
 * Sign-up methods: Email is 0 and Google is 1.
 */
namespace velvivan.Constants.Enums
{
	public enum RegisterTypeEnum
	{
		Email = 0,
		Google,
		/// <summary>
		/// Facebook is set to 3, so 2 has no member.
		/// </summary>
		Facebook = 3
	}
}
