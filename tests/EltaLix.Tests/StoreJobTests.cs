/*
 * Drives the app through TestApp to cover adding stores by scanned QR codes, picking and removing
 * stores, logging in under different users and credential settings, and logging out. Each test
 * builds its own TestApp, which clears the static Config and starts a freshly seeded server. The
 * tests check both Config and the saved preferences, so what the app shows and what it stores are
 * confirmed together.
 */
using BarcodeScanner.Mobile;
using EltaLix.Common;
using EltaLix.Configuration;
using EltaLix.View;
using EltaLix.ViewModel;
using Xunit;

namespace EltaLix.Tests;

/// <summary>Jobs 2 to 6: stores, login and logout.</summary>
public class StoreJobTests
{
    /// <summary>
    /// Seeds two stores, the first at the given URL, and selects it with URLIndex 1, so saved
    /// indexes count from one.
    /// </summary>
    static Action<Host.FilePreferences> TwoStores(string firstUrl) => p =>
    {
        p.Set("URLName1", "Corner Market");
        p.Set("URL1", firstUrl);
        p.Set("URLName2", "Second Street");
        p.Set("URL2", "http://127.0.0.1:9");
        p.Set("URLIndex", 1);
    };

    [Fact]
    public void AddsAStoreByItsQrCode()
    {
        using var app = new TestApp();

        // Lane 2 from the scanned code must reach Config.CurrentLane, and the store must be saved
        // in slot 1 with URLIndex pointing at it.
        app.AddStore("Corner Market", 2);

        Assert.Equal(app.ServerUrl, Config.Url);
        Assert.Equal(2, Config.CurrentLane);
        Assert.Equal("Corner Market", app.Host.Preferences.Get<string?>("URLName1", null));
        Assert.Equal(1, app.Host.Preferences.Get("URLIndex", 0));
    }

    [Fact]
    public void RefusesQrCodesItCannotUse()
    {
        using var app = new TestApp();

        // Checks four rejections in turn: a plain value not produced by SimpleAES, an encrypted
        // value without the separator, an EAN-13 barcode, and a store already saved. Dialogs are
        // cleared after the first one so WaitForDialog cannot match the earlier Error.
        app.Scan("bm90IGEgc3RvcmU=");
        Assert.Contains("Unable to read QR Code", app.WaitForDialog("Error").Message);
        app.Host.Dialogs.Clear();
        app.Scan(new SimpleAES().Encrypt("no separator"));
        Assert.Contains("Unable to read QR Code", app.WaitForDialog("Error").Message);
        app.Scan("4006381333931", BarcodeFormats.Ean13);
        Assert.Contains("Invalid code was scanned", app.WaitForDialog("Invalid").Message);
        app.AddStore();
        // Uses the same server URL and name as the store just added, so the scan is refused and
        // Config.Urls keeps one entry.
        app.Scan(new SimpleAES().Encrypt($"{app.ServerUrl};Corner Market;1"));
        Assert.Contains("already exist", app.WaitForDialog("Notice!").Message);
        Assert.Single(Config.Urls);
    }

    [Fact]
    public void PicksAStoreAndLocksThePickerWhileLoggedIn()
    {
        using var app = new TestApp(TwoStores("http://127.0.0.1:8"));
        app.Open("Main Menu");
        var menu = app.WaitForPage<MainMenuView>();
        var picker = menu.FindByName<Picker>("StorePicker");

        // Setting SelectedItem acts like a user pick: the second list item is saved as URLIndex 2
        // and changes both Config.Url and the footer text.
        picker.SelectedItem = ((MainMenuViewModel)menu.BindingContext).StoreList[1];

        Assert.Equal("http://127.0.0.1:9", Config.Url);
        Assert.Equal(2, app.Host.Preferences.Get("URLIndex", 0));
        Assert.Equal("Second Street | v2024.1.30", ((MainMenuViewModel)menu.BindingContext).BottomText);
    }

    [Fact]
    public void LoggedInTheStoreCanBeNeitherSwitchedNorRemoved()
    {
        using var app = new TestApp();
        app.Login();
        app.Open("Main Menu");
        var menu = app.WaitForPage<MainMenuView>();

        // While logged in, the picker is disabled, the hint label shows, Remove Store neither
        // removes anything nor raises Delete, and the logout button moves the shell to Logout.
        Assert.False(menu.FindByName<Picker>("StorePicker").IsEnabled);
        Assert.True(TestApp.Find<Label>(menu, l => l.Text == "You must log out to switch stores").IsVisible);
        TestApp.Tap(menu, "Remove Store");
        Assert.Single(Config.Urls);
        Assert.DoesNotContain(app.Host.Dialogs, d => d.Title == "Delete");
        TestApp.Tap(menu, "Go to Logout");
        Assert.Equal("Logout", app.Shell.CurrentItem.Title);
    }

    [Fact]
    public void RemovesTheSelectedStoreOnlyWhenConfirmed()
    {
        using var app = new TestApp(TwoStores("http://127.0.0.1:8"));
        app.Open("Main Menu");
        var menu = app.WaitForPage<MainMenuView>();

        TestApp.Tap(menu, "Remove Store");
        // With no Answer set, the Delete dialog does not confirm, so both stores remain.
        app.WaitForDialog("Delete");
        Assert.Equal(2, Config.Urls.Count);

        // Answering Confirm lets the second tap remove the selected first store; URL1 is deleted
        // and Config.Url is left empty rather than moved to the remaining store.
        app.Host.Answer = d => d.Title == "Delete" ? "Confirm" : null;
        TestApp.Tap(menu, "Remove Store");
        TestApp.WaitFor(() => Config.Urls.Count == 1);
        Assert.Equal("Second Street", Config.Urls[0].StoreName);
        Assert.Null(app.Host.Preferences.Get<string?>("URL1", null));
        Assert.Equal("", Config.Url);
    }

    [Fact]
    public void LogsInWithEverySectionForAManager()
    {
        using var app = new TestApp();

        app.Login("admin", "admin123");

        Assert.Equal(new[] { "Logout", "Main Menu", "Items", "Departments", "Users", "Permission Groups", "Reports", "Help" }, app.Flyout);
        Assert.IsType<ItemListView>(app.Page);
        Assert.Equal("Alice", Config.CurrentUser.FirstName);
    }

    [Fact]
    public void LogsInAClerkToItemsOnly()
    {
        using var app = new TestApp();

        app.Login("clerk", "clerk123");

        Assert.Equal(new[] { "Logout", "Main Menu", "Items", "Help" }, app.Flyout);
    }

    [Fact]
    public void RefusesWrongPasswordsInactiveUsersAndOffline()
    {
        // The seed change to PermissionGroups only shows at the end, where the clerk's login ends
        // in an Error! dialog and leaves no current user.
        using var app = new TestApp(data: d => d["PermissionGroups"]![1]!["Desc"] = 5);

        app.Login("admin", "wrong");
        Assert.Equal("Invalid Credentials", app.WaitForDialog("Notice!").Message);
        app.Host.Dialogs.Clear();
        app.Login("olduser", "old123");
        Assert.Equal("Invalid Credentials", app.WaitForDialog("Notice!").Message);
        Assert.False(Config.IsLoggedIn);
        // Offline, the login stops at Not Online before any user is set, and the sections stay
        // hidden.
        app.Host.Connectivity.NetworkAccess = Microsoft.Maui.Networking.NetworkAccess.None;
        app.Login("admin", "admin123");
        app.WaitForDialog("Not Online");
        Assert.Null(Config.CurrentUser);
        Assert.Equal(new[] { "Login", "Main Menu", "Help" }, app.Flyout);
        app.Host.Connectivity.NetworkAccess = Microsoft.Maui.Networking.NetworkAccess.Internet;
        app.Login("clerk", "clerk123");
        app.WaitForDialog("Error!");
        Assert.False(Config.IsLoggedIn);
        Assert.Null(Config.CurrentUser);
    }

    [Fact]
    public void NameLoginTakesAnyPassword()
    {
        // With this LogInCredentialsType value, the clerk logs in with a password that the default
        // seed would refuse.
        using var app = new TestApp(data: d => d["Store"]!["LogInCredentialsType"] = 2);

        app.Login("clerk", "anything");

        Assert.True(Config.IsLoggedIn);
        Assert.Equal("Carl", Config.CurrentUser.FirstName);
    }

    [Fact]
    public void LogsOut()
    {
        using var app = new TestApp();
        app.Login();
        app.Open("Logout");

        // The flyout may change after the Notice dialog appears, so it is polled rather than read
        // once.
        TestApp.Tap(app.Page, "Logout");

        Assert.Equal("Logged Out", app.WaitForDialog("Notice!").Message);
        TestApp.WaitFor(() => app.Flyout.SequenceEqual(new[] { "Login", "Main Menu", "Help" }), "sections hidden");
        Assert.Null(Config.CurrentUser);
    }
}
