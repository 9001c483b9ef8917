/*
 * Holds font family names as string constants so code can share one spelling for each face.
 */
namespace velvivan.Resources.Fonts;

public static class Fonts
{
    public const string Regular = "Rubik-Regular";
    
    public const string Medium = "Rubik-Medium";
    
    public const string SemiBold = "Rubik-SemiBold";

    public const string Bold = "Rubik-Bold";

    /// <summary>
    /// These two name RobotoMono faces, not Roboto.
    /// </summary>
    public const string RobotoRegular = "RobotoMono-Regular";

    public const string RobotoBold = "RobotoMono-Bold";
}
