/*
 * Supplies three option lists synchronously, unlinks a couple and returns the resulting user, and
 * updates the partner's avatar from a photo string for a couple id.
 */
using Prism.Mvvm;
using velvivan.Constants.Enums;

namespace velvivan.Models.User
{
	public interface ICoupleSource
	{
		IEnumerable<GenericModel> GetCoexistence();
		IEnumerable<GenericModel> GetCoupleNumberOfChildren();
		IEnumerable<GenericModel> GetCouplesStates();
		Task<UserModel> UnlinkCouple(UserModel user);
		Task<bool> UpdatePartnerAvatar(string photo, int coupleId);
	}
}
