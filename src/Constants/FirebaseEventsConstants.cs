/*
 * Holds lowercase snake_case strings as compile-time constants. A const value is copied into each
 * assembly that uses it when that assembly is built, so changing a value here does not reach those
 * callers until they are rebuilt.
 */
namespace velvivan.Constants
{
	public static class FirebaseEventsConstants
	{
		public const string ActivityPremium = "activity_premium";
		public const string Award = "award";
		public const string Dating = "dating";
		public const string LinkCouple = "link_couple";
		public const string Name = "name";
		public const string OpenApp = "open_app";
		public const string ProductType = "product_type";
		public const string PurchaseInApp = "purchase_in_app";
		public const string Register = "register";
		public const string RegisterSuccess = "register_success";
		public const string Response = "response";
		public const string RoulettePage = "roulette_page";
		public const string SessionTime = "session_time";
		public const string Stable = "stable";
		public const string Time = "time";
		public const string UseTheNoaChat = "use_the_noa_chat";
		public const string UserPremium = "user_premium";
		public const string UserWithoutPremium = "user_without_premium";
	}
}
