/*
 * Covers the user account through one contract. It handles login and logout, registration,
 * password recovery by email, and reading the user, either normally or for login. It also links a
 * partner by invitation code and couple state, and updates user fields from a dictionary. Further
 * members change the avatar or language, register a push token with a device id, fetch invitation
 * links, and delete the account with an unsubscribe form. Login's rethrow flag defaults to false.
 */
using CommunityToolkit.Maui.Converters;
using Prism.Mvvm;
using velvivan.Constants.Enums;
using velvivan.Libraries.Services.Firebase;

namespace velvivan.Models.User
{
	public interface IUserSource
	{
		Task<UserModel> ChangeLanguage(string language);
		Task CreateOrUpdateNotification(string token, string deviceUniqueId, UserModel user);
		Task<UserModel> Get();
		Task<UserModel> GetForLogin();
		IEnumerable<GenericModel> GetDiscoverVelvivan();
		Task<string> GetDynamicLink();
		Task<string> GetInvitationCodeLink();
		Task RegisterUser(string email, string password);
		Task<bool> LinkPartner(string invitationCode, int coupleState);
		Task<bool> Login(string username, string password, bool rethrow = false);
		Task<bool> Logout();
		Task<string> RecoverPasswordByEmail(string email);
		Task<bool> UnsubscribeFormAndDeleteAccount(Dictionary<string, object> data);
		Task<bool> Updated(Dictionary<string, object> model);
		Task<bool> UpdateUserAvatar(string photo, UserModel user);
		void InvalidateUser();
	}
}
