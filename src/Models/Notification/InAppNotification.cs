/*
 * Holds one in-app notification as read from JSON. It has three sets of display fields: the base
 * text, screen and button; an executed set with its own message; and an expired set with its own
 * message. Each set carries a flag telling whether its screen name is a tab. Two optional images
 * use the enum type from the constants namespace.
 */
using Newtonsoft.Json;
using velvivan.Constants.Enums;

namespace velvivan.Models.Notification
{
	public class InAppNotification
	{
		[JsonProperty("id")]
		public int Id { get; set; }

		[JsonProperty("guid")]
		public string Guid { get; set; }

		[JsonProperty("display_snackbar")]
		public bool DisplaySnackbar { get; set; }

		[JsonProperty("text")]
		public string Text { get; set; }

		[JsonProperty("is_tab_navigation")]
		public bool IsTabNavigation { get; set; }

		[JsonProperty("screen_name")]
		public string ScreenName { get; set; }

		[JsonProperty("button_text")]
		public string ButtonText { get; set; }

		[JsonProperty("executed_text")]
		public string ExecutedText { get; set; }

		[JsonProperty("executed_is_tab_navigation")]
		public bool ExecutedIsTabNavigation { get; set; }

		[JsonProperty("executed_screen_name")]
		public string ExecutedScreenName { get; set; }

		[JsonProperty("executed_button_text")]
		public string ExecutedButtonText { get; set; }

		[JsonProperty("executed_message")]
		public string ExecutedMessage { get; set; }

		[JsonProperty("expired_text")]
		public string ExpiredText { get; set; }

		[JsonProperty("expired_is_tab_navigation")]
		public bool ExpiredIsTabNavigation { get; set; }

		[JsonProperty("expired_screen_name")]
		public string ExpiredScreenName { get; set; }

		[JsonProperty("expired_button_text")]
		public string ExpiredButtonText { get; set; }

		[JsonProperty("expired_message")]
		public string ExpiredMessage { get; set; }

		/// <summary>
		/// Nullable, so an absent or null "primary_image" deserializes to null rather than to the
		/// enum's default member.
		/// </summary>
		[JsonProperty("primary_image")]
		public ImagesNotificationTypesEnum? PrimaryImage { get; set; }

		[JsonProperty("secondary_image")]
		public ImagesNotificationTypesEnum? SecondaryImage { get; set; }
	}
}
