/*
 * Names three visual styles, Light (0), Dark (1) and Beige (2).
 */
namespace velvivan.Constants.Enums
{
	public enum AppStyle
	{
		Light,
		Dark,
		Beige
	}
}
