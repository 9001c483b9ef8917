/*
 * Lists premium activity topics, and loads the detail of one by passing the item itself rather
 * than an id.
 */
using Prism.Mvvm;

namespace velvivan.Models.ActivitiesTopic
{
	public interface IActivityTopicPremiumSources
	{
		Task<IEnumerable<ActivityTopicPremium>> Get();
		Task<ActivityTopicPremium> Detail(ActivityTopicPremium activityTopicPremium);
	}
}
