namespace velvivan.Libraries.Services.HubSpot
{
	/// <summary>
	/// The URLs are built from const interpolated strings and are fixed at compile time.
	/// </summary>
	public static class HubSpotConstants
	{
		public const string HubSpotUrl = "https://api.hubspot.com";
		/// <summary>
		/// The send endpoint is EventsV3Url followed by /send.
		/// </summary>
		const string EventsV3Url = $"{HubSpotUrl}/events/v3";
		const string CrmV3Url = $"{HubSpotUrl}/crm/v3";

		/// <summary>
		/// Send An Event
		/// </summary>
		public const string SendUrl = $"{EventsV3Url}/send";

		/// <summary>
		/// Create New Contact
		/// </summary>
		public const string ObjectsContactsUrl = $"{CrmV3Url}/objects/contacts";

		/// <summary>
		/// Authorization Token
		/// </summary>
		public const string AccessToken = "YOUR_HUBSPOT_ACCESS_TOKEN";

		/// <summary>
		/// Sent with requests that create events.
		/// </summary>
		public const string ObjectId = "YOUR_HUBSPOT_OBJECT_ID"; // Object Id
		public const string ObjectTicket = "Ticket"; // Object Id String
	}
}
