/*
 * Builds the five translated answer options for a quiz question, listed from strong agreement down
 * for a direct quiz and from strong disagreement up for a negative one.
 */
using System.Collections.Generic;
using velvivan.Libraries.i18n;
using velvivan.Models.Activities;

namespace velvivan.Models;


public class ApiStaticData
{
    public static List<OptionsModel> InitialQuizOptions(bool? isQuizNegative = false)
    {
        // Only an explicit true counts as negative, so null and false both give the direct order.
        var direct = isQuizNegative != true;
        return
        [
            new OptionsModel()
            {
                // Each text keeps its Id in both orders (StronglyAgree is 5 either way), so only
                // the list position flips.
                Id = direct ? 5 : 1, OptionText = direct ? Translate.Text("StronglyAgree") :
                    Translate.Text("StronglyDisagree")
            },
            new OptionsModel()
                { Id = direct ? 4 : 2, OptionText = direct ? Translate.Text("Agree") : Translate.Text("InDisagreement") },
            new OptionsModel() { Id = 3, OptionText = Translate.Text("Neutral") },
            new OptionsModel()
                { Id = direct ? 2 : 4, OptionText = direct ? Translate.Text("InDisagreement") : Translate.Text("Agree")
            },
            new OptionsModel()
            {
                Id = direct ? 1 : 5, OptionText = direct ? Translate.Text("StronglyDisagree") :
                    Translate.Text("StronglyAgree")
            },
        ];
    }
}
