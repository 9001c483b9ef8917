/*
 * Four string constants for step kinds, each value spelled the same as its member name.
 */
namespace velvivan.Libraries.Services.NextStepsCard;

public static class StepsCardTypes
{
	public const string GoPro = "GoPro";
	public const string GoStable = "GoStable";
	public const string InvitePartner = "InvitePartner";
	public const string GoPromo = "GoPromo";
}
