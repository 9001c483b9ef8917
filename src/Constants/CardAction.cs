using velvivan.Constants.Enums;

namespace velvivan.Constants;

/// <summary>
/// "card_state" values sent when the post behind a card is opened or finished.
/// </summary>
public static class CardAction
{
    public const int Click = (int)CardStatesEnum.PartialCompleted;
    public const int Completed = (int)CardStatesEnum.Completed;
}
