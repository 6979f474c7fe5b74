// Stand-in for the phone platform's Essentials, which throw on plain net10.0: preferences kept in a
// JSON file, a network that reports Internet, and the phone's SMS app, mail app and browser, which
// write what they are handed to standard output and keep the last one.
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace EltaLix.Host;

public class FilePreferences : IPreferences
{
    readonly string path;
    readonly Dictionary<string, string> values;

    public FilePreferences(string path)
    {
        this.path = path;
        values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new() : new();
    }

    /// <summary>
    /// sharedName is ignored throughout this stub, so every shared container reads and writes one
    /// file, whereas MAUI's Preferences keeps a separate store for each sharedName.
    /// </summary>
    public bool ContainsKey(string key, string? sharedName = null) => values.ContainsKey(key);

    public void Remove(string key, string? sharedName = null)
    {
        values.Remove(key);
        Save();
    }

    public void Clear(string? sharedName = null)
    {
        values.Clear();
        Save();
    }

    public void Set<T>(string key, T value, string? sharedName = null)
    {
        if (value is null)
            values.Remove(key);
        else
            values[key] = Convert.ToString(value, CultureInfo.InvariantCulture)!;
        Save();
    }

    public T Get<T>(string key, T defaultValue, string? sharedName = null) =>
        values.TryGetValue(key, out var value) ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture) : defaultValue;

    void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        File.WriteAllText(path, JsonSerializer.Serialize(values));
    }
}

public class HostConnectivity : IConnectivity
{
    public NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;

    public IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.Ethernet };

    /// <summary>
    /// This stub never raises ConnectivityChanged, and NetworkAccess changes only when it is set;
    /// MAUI's Connectivity raises the event and updates NetworkAccess as the device's network
    /// changes.
    /// </summary>
    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged;
}

public class HostSms : ISms
{
    public SmsMessage? Last { get; private set; }

    public bool IsComposeSupported => true;

    public Task ComposeAsync(SmsMessage? message)
    {
        Last = message;
        Console.WriteLine($"[sms] to {string.Join(", ", message?.Recipients ?? new())}: {message?.Body}");
        return Task.CompletedTask;
    }
}

public class HostEmail : IEmail
{
    public EmailMessage? Last { get; private set; }

    public bool IsComposeSupported => true;

    public Task ComposeAsync(EmailMessage? message)
    {
        Last = message;
        Console.WriteLine($"[email] to {string.Join(", ", message?.To ?? new())}, subject {message?.Subject}: {message?.Body}");
        return Task.CompletedTask;
    }
}

public class HostBrowser : IBrowser
{
    public Uri? Last { get; private set; }

    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
    {
        Last = uri;
        Console.WriteLine($"[browser] {uri}");
        return Task.FromResult(true);
    }
}

static class EssentialsSetters
{
    [UnsafeAccessor(UnsafeAccessorKind.StaticMethod, Name = "SetDefault")]
    public static extern void SetPreferences([UnsafeAccessorType("Microsoft.Maui.Storage.Preferences, Microsoft.Maui.Essentials")] object? _, IPreferences? impl);

    [UnsafeAccessor(UnsafeAccessorKind.StaticMethod, Name = "SetCurrent")]
    public static extern void SetConnectivity([UnsafeAccessorType("Microsoft.Maui.Networking.Connectivity, Microsoft.Maui.Essentials")] object? _, IConnectivity? impl);

    [UnsafeAccessor(UnsafeAccessorKind.StaticMethod, Name = "SetDefault")]
    public static extern void SetSms([UnsafeAccessorType("Microsoft.Maui.ApplicationModel.Communication.Sms, Microsoft.Maui.Essentials")] object? _, ISms? impl);

    [UnsafeAccessor(UnsafeAccessorKind.StaticMethod, Name = "SetDefault")]
    public static extern void SetEmail([UnsafeAccessorType("Microsoft.Maui.ApplicationModel.Communication.Email, Microsoft.Maui.Essentials")] object? _, IEmail? impl);

    [UnsafeAccessor(UnsafeAccessorKind.StaticMethod, Name = "SetDefault")]
    public static extern void SetBrowser([UnsafeAccessorType("Microsoft.Maui.ApplicationModel.Browser, Microsoft.Maui.Essentials")] object? _, IBrowser? impl);
}
