/*
 * Reads one FeelU item by id or the whole list, and sends a notification for one item, returning
 * success as a ValueTask.
 */
using Prism.Mvvm;

namespace velvivan.Models.FeelU
{
	public interface IFeelUSource
	{
		Task<FeelUModel> Detail(int id);

		Task<IEnumerable<FeelUModel>> List();

		ValueTask<bool> SendNotification(int id, Dictionary<string, object> model);
	}
}
