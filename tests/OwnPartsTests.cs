/*
 * These tests check two pieces of app logic in isolation, without driving the whole app. The
 * SpeedCall tests cover how options are grouped by LinkId and how an option's partner is found.
 * The DynamicLinkService tests cover how a link's query is stored in LocalEnv and announced
 * through the event aggregator.
 */
using Microsoft.Extensions.DependencyInjection;
using Prism.Events;
using velvivan.Events;
using velvivan.Libraries.Session;
using velvivan.Models.Activities;
using velvivan.Models.UserActivity;
using velvivan.Services;
using velvivan.ViewModels.ActivityPremium.Utils;
using Xunit;

namespace velvivan.Tests;

public class SpeedCallHelperTests
{
    private static UserActivityModel SpeedCall(params OptionsModel[] options) =>
        new() { Activity = new ActivityModel { Options = options.ToList() } };

    [Fact]
    public void GroupsOptionsByLinkIdInFirstAppearanceOrderAndFindsTheLinkedOne()
    {
        // Options a and c share LinkId 7, b and d share 3, and lone is the only one with 9.
        OptionsModel a = new() { Id = 1, LinkId = 7 }, b = new() { Id = 2, LinkId = 3 }, c = new() { Id = 3, LinkId = 7 },
            d = new() { Id = 4, LinkId = 3 }, lone = new() { Id = 5, LinkId = 9 };
        var activity = SpeedCall(a, b, c, d, lone);

        var groups = SpeedCallHelper.FilterOptionByLinkId(activity);

        // Groups follow the order in which each LinkId first appears, which is 7, 3 and then 9,
        // and each group keeps the options' own order.
        Assert.Equal(new[] { new[] { 1, 3 }, new[] { 2, 4 }, new[] { 5 } }, groups.Select(g => g.Select(o => o.Id.Value).ToArray()).ToArray());
        // The linked option is the other member of the same group, and an option with no partner
        // gets null.
        Assert.Same(c, SpeedCallHelper.GetLinkedOption(activity, a));
        Assert.Same(b, SpeedCallHelper.GetLinkedOption(activity, d));
        Assert.Null(SpeedCallHelper.GetLinkedOption(activity, lone));
        Assert.Empty(SpeedCallHelper.FilterOptionByLinkId(new UserActivityModel()));
    }
}

/// <summary>
/// This shares FoundationTests' collection, so it never runs alongside those tests while both
/// change static state.
/// </summary>
[Collection(nameof(FoundationTests))]
public class DynamicLinkServiceTests
{
    /// <summary>
    /// The test's provider becomes IPlatformApplication.Current, which makes its event aggregator
    /// the one the service uses.
    /// </summary>
    private class PlatformApplication(IServiceProvider services) : IPlatformApplication
    {
        public IServiceProvider Services => services;
        public IApplication Application => null;
    }

    [Fact]
    public async Task ReadsTheLinkIntoLocalEnvAndAnnouncesIt()
    {
        var services = new ServiceCollection().AddSingleton<IEventAggregator, EventAggregator>().BuildServiceProvider();
        IPlatformApplication.Current = new PlatformApplication(services);
        var announced = 0;
        services.GetRequiredService<IEventAggregator>().GetEvent<LoadDynamicLink>().Subscribe(() => announced++);

        await DynamicLinkService.HandleDynamicLink("https://app.deeplink.example/?invitation_code=AB12&main_page=JourneyPage&navigation_page=NoaPage");
        var link = LocalEnv.Instance.DynamicLinkParameters;
        Assert.Equal(("AB12", "JourneyPage", "NoaPage", 1), (link.InvitationCode, link.NavigationTab, link.NavigationPage, announced));

        await DynamicLinkService.HandleDynamicLink("https://app.deeplink.example/?invitation_code=CD34");
        link = LocalEnv.Instance.DynamicLinkParameters;
        // Parameters missing from the query come back as null, and each handled link announces
        // once.
        Assert.Equal(("CD34", null, null, 2), (link.InvitationCode, link.NavigationTab, link.NavigationPage, announced));

        // A launch without a link leaves the last one in place and announces nothing.
        await DynamicLinkService.HandleDynamicLink(null);
        Assert.Same(link, LocalEnv.Instance.DynamicLinkParameters);
        Assert.Equal(2, announced);
    }
}
