namespace velvivan.Libraries.Services.Timeago;

/// <summary>
/// How long ago a moment was, in Spanish for "es" and in English otherwise, e.g.
/// "hace 5 minutos" / "5 minutes ago". Under a minute is "now"; past 30 days months are
/// counted, past 365 days years.
/// </summary>
public static class Timeago
{
	public static string Format(DateTime date, string language)
	{
		var now = date.Kind == DateTimeKind.Utc ? DateTime.UtcNow : DateTime.Now;
		var elapsed = now - date;
		var spanish = language == "es";

		if (elapsed.TotalMinutes < 1) return spanish ? "ahora" : "now";

		var (count, unit) = elapsed.TotalHours < 1 ? ((int)elapsed.TotalMinutes, 0)
			: elapsed.TotalDays < 1 ? ((int)elapsed.TotalHours, 1)
			: elapsed.TotalDays < 30 ? ((int)elapsed.TotalDays, 2)
			: elapsed.TotalDays < 365 ? ((int)(elapsed.TotalDays / 30), 3)
			: ((int)(elapsed.TotalDays / 365), 4);

		string[] units = spanish
			? ["minuto", "hora", "día", "mes", "año"]
			: ["minute", "hour", "day", "month", "year"];
		var word = units[unit];
		if (count != 1) word += spanish && unit == 3 ? "es" : "s";

		return spanish ? $"hace {count} {word}" : $"{count} {word} ago";
	}
}
