using EltaLix.Configuration;
using EltaLix.Host;

namespace EltaLix.Tests;

/// <summary>A fresh app on the host stand-in, with fresh preferences and Config as a new process has it.</summary>
public sealed class TestApp : IDisposable
{
    readonly string preferences = Path.Combine(Path.GetTempPath(), "eltalix-" + Guid.NewGuid() + ".json");

    public PhoneHost Host { get; }

    public TestApp(Action<FilePreferences>? saved = null)
    {
        typeof(Config).TypeInitializer!.Invoke(null, null);
        Host = new PhoneHost(preferences);
        saved?.Invoke(Host.Preferences);
        Host.Start();
    }

    public string Footer => Host.Shell.FindByName<Label>("BottomText").Text;

    public string[] Flyout => Host.Shell.Items.Where(i => i.IsVisible).Select(i => i.Title).ToArray();

    public void Dispose() => File.Delete(preferences);
}
