using velvivan.Views;
using velvivan.Views.Home;
using velvivan.Views.LoginRegister;
using Xunit;

namespace velvivan.Tests;

/// <summary>The start job: the splash page routes by the saved session and the network.</summary>
public class StartTests
{
    [Fact]
    public void WithoutSessionTheSplashRoutesToWelcome()
    {
        using var app = new AppDriver();
        Assert.IsType<WelcomePage>(app.Page);
    }

    [Fact]
    public void ASavedSessionRoutesToTheUsersPage()
    {
        using (var app = AppDriver.LoggedIn("ana@example.com"))
        {
            // The first-run walkthrough opens over the tabs.
            var main = Assert.IsType<MainPage>(app.Root);
            Assert.Equal(5, main.Children.Count);
        }
        using (var app = AppDriver.LoggedIn("new@example.com"))
            Assert.IsType<RegisterUpdateProfilePage>(app.Root);
    }

    [Fact]
    public void OfflineTheSplashRoutesToNoInternet()
    {
        using var app = new AppDriver(offline: true);
        Assert.IsType<NoInternetConnectionPage>(app.Page);
    }
}
