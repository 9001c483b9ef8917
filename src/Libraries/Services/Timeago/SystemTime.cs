/*
 * Supplies the current local time behind ISystemTime, read at each access.
 */
namespace velvivan.Libraries.Services.Timeago;

public class SystemTime : ISystemTime
{
	public DateTime Now => DateTime.Now;
}
