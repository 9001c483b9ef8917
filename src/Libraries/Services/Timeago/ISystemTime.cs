/*
 * Provides the current DateTime through an interface, so the source of time can be substituted.
 */
using System;

namespace velvivan.Libraries.Services.Timeago;

public interface ISystemTime
{
	DateTime Now { get; }
}
