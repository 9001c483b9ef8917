/*
 * Discovery sources numbered from Couple at 0 to Other at 5.
 */
namespace velvivan.Constants.Enums
{
	public enum VelvivanDiscoverEnum
	{
		Couple = 0,
		FamilyFriends,
		Ads,
		Web,
		WfWeb,
		Other
	}
}
