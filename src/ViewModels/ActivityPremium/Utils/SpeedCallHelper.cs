using System.Collections.ObjectModel;
using velvivan.Models.Activities;
using velvivan.Models.UserActivity;

namespace velvivan.ViewModels.ActivityPremium.Utils;

/// <summary>
/// A speed call pairs its options by LinkId: each LinkId is one question whose options exclude
/// each other.
/// </summary>
public static class SpeedCallHelper
{
    /// <summary>
    /// One list per LinkId, in the order the LinkIds first appear; empty without options.
    /// </summary>
    public static ObservableCollection<List<OptionsModel>> FilterOptionByLinkId(UserActivityModel userActivity)
    {
        var groups = userActivity?.Activity?.Options?.GroupBy(x => x.LinkId).Select(x => x.ToList());
        return groups == null ? new ObservableCollection<List<OptionsModel>>() : new ObservableCollection<List<OptionsModel>>(groups);
    }

    /// <summary>
    /// The other option of the same question as option (same LinkId); null when there is none.
    /// </summary>
    public static OptionsModel GetLinkedOption(UserActivityModel userActivity, OptionsModel option)
    {
        return userActivity?.Activity?.Options?.Find(x => x != option && x.LinkId == option.LinkId);
    }
}
