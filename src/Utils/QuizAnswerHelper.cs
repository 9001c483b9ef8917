using velvivan.Constants.Enums;

namespace velvivan.Utils;

public static class QuizAnswerHelper
{
    /// <summary>
    /// Maps an option id of the agree/disagree scale (1 StronglyDisagree to 5 StronglyAgree) to
    /// its answer; any other value counts as not answered.
    /// </summary>
    public static QuizAnswerEnum GetEnumFromValue(int value)
    {
        return value is >= 1 and <= 5 ? (QuizAnswerEnum)value : QuizAnswerEnum.NoAnswer;
    }
}
