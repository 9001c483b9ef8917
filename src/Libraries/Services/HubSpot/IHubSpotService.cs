/*
 * Creates a HubSpot contact from a user with an optional extra data dictionary, and records an
 * event by name.
 */
using velvivan.Models.User;

namespace velvivan.Libraries.Services.HubSpot
{
	public interface IHubSpotService
	{
		Task CreateContact(UserModel user, Dictionary<string, object> data = null);
		Task CreateEvent(string eventName);
	}
}
