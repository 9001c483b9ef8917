using velvivan.Models;

namespace velvivan.Libraries.Services.Timeago;

/// <summary>
/// The birth years offered to the user and the date sent for the one chosen.
/// </summary>
public static class Utils
{
	private const int MinimumAge = 18;
	private const int MaximumAge = 100;

	/// <summary>
	/// The years of users aged 18 to 100 this year, newest first; Id is the year and Value the
	/// year as text.
	/// </summary>
	public static List<GenericModel> LoadPossibleYears()
	{
		var lastYear = DateTime.Now.Year - MinimumAge;
		return Enumerable.Range(0, MaximumAge - MinimumAge + 1)
			.Select(i => lastYear - i)
			.Select(year => new GenericModel { Id = year, Value = year.ToString() })
			.ToList();
	}

	/// <summary>
	/// The given date moved to the given year (29 February becomes the 28th in other years), or
	/// null without a year.
	/// </summary>
	public static DateTime? ChangeYear(DateTime date, int? year)
	{
		if (year == null) return null;
		var day = Math.Min(date.Day, DateTime.DaysInMonth(year.Value, date.Month));
		return new DateTime(year.Value, date.Month, day, date.Hour, date.Minute, date.Second, date.Kind);
	}
}
