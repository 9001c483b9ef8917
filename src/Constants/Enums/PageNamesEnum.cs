namespace velvivan.Constants.Enums
{
	/// <summary>
	/// Registered page names, used by name (ToString or nameof) as navigation keys.
	/// </summary>
	public enum PageNamesEnum
	{
		LinkPartnerPage,
		PassStablePage,
		SubscriptionPackPage,
		BalanceRelationshipPage
	}
}
