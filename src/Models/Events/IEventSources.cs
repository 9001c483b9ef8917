/*
 * Event operations keyed by an instance GUID string: read the detail, create from a field
 * dictionary, update, and mark the event as discarded, seen or complete, or unsave and delete it.
 */
using Prism.Mvvm;
using velvivan.Constants.Enums;

namespace velvivan.Models.Events
{
	public interface IEventSources
	{
		Task<EventModel> Detail(string instanceGuid);

		Task<EventModel> Create(Dictionary<string, object> eventModel);
		Task<EventModel> Updated(string instanceGuid, Dictionary<string, object> eventModel);
		Task Discarded(string instanceGuid);
		Task Seen(string instanceGuid);
		Task UnSaveAndDeleteEvent(string instanceGuid);
		Task Complete(string instanceGuid);
	}
}
