namespace velvivan.Constants.Enums
{
	/// <summary>
	/// Next-step card kinds, compared by name (see Libraries.Services.NextStepsCard.StepsCardTypes).
	/// </summary>
	public enum StepsCardTypeEnum
	{
		GoPro,
		GoStable,
		InvitePartner,
		GoPromo
	}
}
