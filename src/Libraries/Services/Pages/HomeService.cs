/*
 * Picks a translated greeting from the hour reported by the injected clock.
 */
using velvivan.Libraries.Services.Timeago;

namespace velvivan.Libraries.Services.Pages;

public class HomeService : IHomeService
{
    private readonly ISystemTime _time;

    public HomeService(ISystemTime time)
    {
        _time = time;
    }

    public string GetGreeting()
    {
        var hour = _time.Now.Hour;

        // Evening is the default, so hours 19 through 5, such as 22 or 3, keep it; the two range
        // checks never overlap.
        var greeting = i18n.Translate.Text("GoodEvening");

        if (hour is >= 6 and < 12)
        {
            greeting = i18n.Translate.Text("GoodMorning");
        }

        if (hour is >= 12 and < 19)
        {
            greeting = i18n.Translate.Text("GoodAfternoon");
        }

        return greeting;
    }
}
