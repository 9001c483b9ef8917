using velvivan.Constants.Enums;

namespace velvivan.Constants;

/// <summary>
/// "event_type" values sent when an event is created.
/// </summary>
public static class GeneralValues
{
    public const int Post = (int)EventTypeEnum.Post;
}
