/*
 * Holds the content of a modal notification read from JSON: title, description, an instructions
 * block, an image string, two button labels, and a target screen with a flag that marks it as a
 * tab.
 */
using Newtonsoft.Json;

namespace velvivan.Models.Notification
{
	public class ModalNotificationModel
	{
		[JsonProperty("id")]
		public int Id { get; set; }

		[JsonProperty("guid")]
		public string Guid { get; set; }

		[JsonProperty("title")]
		public string Title { get; set; }

		[JsonProperty("description")]
		public string Description { get; set; }

		[JsonProperty("instructions_title")]
		public string InstructionsTitle { get; set; }

		[JsonProperty("instructions_description")]
		public string InstructionsDescription { get; set; }

		[JsonProperty("image")]
		public string Image { get; set; }

		[JsonProperty("button_text_primary")]
		public string ButtonTextPrimary { get; set; }

		[JsonProperty("button_text_secondary")]
		public string ButtonTextSecondary { get; set; }

		/// <summary>
		/// Unlike the other properties, this one is bound to a PascalCase JSON key rather than a
		/// snake_case one.
		/// </summary>
		[JsonProperty("IsSecondaryButtonAction")]
		public bool IsSecondaryButtonAction { get; set; }
		
		[JsonProperty("is_navigation_tab")]
		public bool IsNavigationTab { get; set; }
		
		[JsonProperty("screen_name")]
		public string ScreenName { get; set; }
	}
}
