/*
 * Builds an isolated app per test. It writes a changed copy of store.json, starts the store server
 * on a port the OS picks, resets every static Config field, and then starts PhoneHost on a
 * temporary preferences file. Helpers drive the UI as a user would, by opening flyout sections,
 * tapping buttons and feeding codes to the camera view. They poll with WaitFor, since results
 * appear only after the app's handlers finish. Dispose stops the server and deletes both temporary
 * files.
 */
using System.Text.Json.Nodes;
using BarcodeScanner.Mobile;
using EltaLix.Common;
using EltaLix.Configuration;
using EltaLix.Host;
using EltaLix.StoreServer;
using EltaLix.ViewModel;
using Microsoft.AspNetCore.Builder;

namespace EltaLix.Tests;

/// <summary>
/// A fresh app on the host stand-in, with fresh preferences and Config as a new process has it, and
/// the stand-in store server on a free loopback port, seeded from store.json as changed by the test.
/// </summary>
public sealed class TestApp : IDisposable
{
    /// <summary>
    /// The GUID in each name gives every instance its own files, so no two instances share
    /// preferences or store data.
    /// </summary>
    readonly string preferences = Path.Combine(Path.GetTempPath(), "eltalix-" + Guid.NewGuid() + ".json");
    readonly string storeData = Path.Combine(Path.GetTempPath(), "eltalix-store-" + Guid.NewGuid() + ".json");
    readonly WebApplication server;

    public PhoneHost Host { get; }
    public string ServerUrl { get; }

    public TestApp(Action<FilePreferences>? saved = null, Action<JsonObject>? data = null)
    {
        var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "store.json")))!.AsObject();
        data?.Invoke(seed);
        File.WriteAllText(storeData, seed.ToJsonString());
        // Port 0 lets the OS pick a free port; ServerUrl then reads the address actually bound
        // once StartAsync returns.
        server = StoreServerApp.Create(storeData, "--urls", "http://127.0.0.1:0");
        server.StartAsync().GetAwaiter().GetResult();
        ServerUrl = server.Urls.First();

        // Config is static and outlives each test, so its fields are reset to a new process's
        // state before the host starts.
        Config.CurrentUser = null;
        Config.CurrentPermissions = null;
        Config.CurrentLane = 1;
        Config.Users = null;
        Config.Departments = null;
        Config.PermissionGroups = null;
        Config.Store = null;
        Config.ItemBarcodeScanned = null;
        Config.AddItemBarcodeScanned = null;
        Config.RecentlySearched = false;
        Config.QRCodeScanned = null;
        Config.Url = "";
        Config.Urls = new();
        Config.SelectedUrlIndex = 0;
        Config.IsLoggedIn = false;
        Host = new PhoneHost(preferences);
        // Saved preferences are written before Start so the app finds them when it starts.
        saved?.Invoke(Host.Preferences);
        Host.Start();
    }

    public Shell Shell => Host.Shell;
    public Page Page => Shell.CurrentPage;
    public string Footer => Shell.FindByName<Label>("BottomText").Text;
    public string[] Flyout => Shell.Items.Where(i => i.IsVisible).Select(i => i.Title).ToArray();

    /// <summary>What the server holds now.</summary>
    public JsonNode Get(string route) =>
        JsonNode.Parse(new HttpClient().GetStringAsync(ServerUrl + route).GetAwaiter().GetResult(), new JsonNodeOptions { PropertyNameCaseInsensitive = true })!;

    /// <summary>Chooses a section in the flyout.</summary>
    public void Open(string section) => Shell.CurrentItem = Shell.Items.First(i => i.Title == section);

    public static void WaitFor(Func<bool> condition, string what = "condition")
    {
        // Polls up to 600 times at 50 ms intervals, about 30 seconds in all, and counts
        // InvalidOperationException or NullReferenceException as not yet true. On timeout it
        // throws TimeoutException naming what was awaited.
        for (var tries = 0; tries < 600; tries++)
        {
            try
            {
                if (condition())
                    return;
            }
            catch (InvalidOperationException) { }
            catch (NullReferenceException) { }
            Thread.Sleep(50);
        }
        throw new TimeoutException("Waited in vain for " + what);
    }

    public T WaitForPage<T>() where T : Page
    {
        WaitFor(() => Page is T, typeof(T).Name);
        return (T)Page;
    }

    public Dialog WaitForDialog(string title)
    {
        Dialog? found = null;
        // Searches a snapshot of Dialogs and keeps the match in found, so the caller gets the
        // dialog that ended the wait.
        WaitFor(() => (found = Host.Dialogs.ToArray().FirstOrDefault(d => d.Title == title)) != null, "dialog " + title);
        return found!;
    }

    public static T Find<T>(Element root, Func<T, bool> match) where T : Element =>
        root.GetVisualTreeDescendants().OfType<T>().First(match);

    public static void Tap(Element root, string text)
    {
        // Sends pressed, released and clicked in the order a real tap raises them.
        var button = (IButtonController)Find<Button>(root, b => b.Text == text);
        button.SendPressed();
        button.SendReleased();
        button.SendClicked();
    }

    public static void Toolbar(Page page, string text) => ((IMenuItemController)page.ToolbarItems.First(t => t.Text == text)).Activate();

    /// <summary>Main Menu, Scan QR Code, and the code in front of the stand-in camera.</summary>
    public void Scan(string value, BarcodeFormats format = BarcodeFormats.QRCode)
    {
        Open("Main Menu");
        Tap(WaitForPage<View.MainMenuView>(), "Scan QR Code");
        var scanner = WaitForPage<View.ScannerView>();
        // Passes the result straight to Detect; waiting for Main Menu afterwards confirms the
        // scanner page has closed.
        scanner.FindByName<CameraView>("Camera").Detect(new BarcodeResult { DisplayValue = value, BarcodeFormat = format });
        WaitForPage<View.MainMenuView>();
    }

    public void AddStore(string name = "Corner Market", int lane = 1)
    {
        // The payload is URL, name and lane joined by semicolons and then encrypted with
        // SimpleAES, the format the scan accepts.
        Scan(new SimpleAES().Encrypt($"{ServerUrl};{name};{lane}"));
        WaitForDialog("Success!");
    }

    /// <summary>Adds the store, then logs in on the Login page.</summary>
    public void Login(string user = "admin", string password = "admin123")
    {
        // An empty Config.Url means no store is selected, so one is added before logging in.
        if (Config.Url == "")
            AddStore();
        Open("Login");
        var viewModel = (LoginViewModel)Shell.BindingContext;
        viewModel.Username = user;
        viewModel.Password = password;
        Tap(Shell.CurrentPage, "Login");
        // The page shows "Loading..." in its toolbar until the login handler has finished.
        WaitFor(() => Shell.FindByName<ToolbarItem>("LoginToolBarText").Text == "", "login");
    }

    public void Dispose()
    {
        server.StopAsync().GetAwaiter().GetResult();
        File.Delete(preferences);
        File.Delete(storeData);
    }
}
