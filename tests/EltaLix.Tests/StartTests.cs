/*
 * Checks how a fresh app starts: with empty preferences it lands on Main Menu, showing only Login,
 * Main Menu and Help. With a saved store in preferences, that store is loaded into Config and
 * shown in the footer.
 */
using EltaLix.Configuration;
using Xunit;

namespace EltaLix.Tests;

public class StartTests
{
    [Fact]
    public void OpensOnMainMenuWithNoSavedStore()
    {
        using var app = new TestApp();

        Assert.Equal("Main Menu", app.Host.Shell.CurrentItem.Title);
        Assert.Equal(new[] { "Login", "Main Menu", "Help" }, app.Flyout);
        Assert.Equal("Select a store | v2024.1.30", app.Footer);
    }

    [Fact]
    public void LoadsTheSavedStore()
    {
        using var app = new TestApp(p =>
        {
            p.Set("URLName1", "Corner Shop");
            p.Set("URL1", "http://127.0.0.1:5999");
            p.Set("URLIndex", 1);
        });

        Assert.Equal("Corner Shop", Assert.Single(Config.Urls).StoreName);
        Assert.Equal("http://127.0.0.1:5999", Config.Url);
        Assert.Equal("Corner Shop | v2024.1.30", app.Footer);
    }
}
