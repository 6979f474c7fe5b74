// Stand-in for the phone platform that runs EltaLix: it starts the app as MAUI's platform would
// (dispatcher, Essentials, window, do-nothing handlers, building the current Shell page) and answers
// the app's dialogs. Nothing is drawn; each dialog is written to standard output and recorded.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;

namespace EltaLix.Host;

public record Dialog(string Kind, string Title, string? Message, string[] Buttons);

public class PhoneHost
{
    public FilePreferences Preferences { get; }
    public HostConnectivity Connectivity { get; } = new();
    public HostSms Sms { get; } = new();
    public HostEmail Email { get; } = new();
    public HostBrowser Browser { get; } = new();

    /// <summary>Every dialog the app showed, in order.</summary>
    public List<Dialog> Dialogs { get; } = new();

    /// <summary>
    /// Answers a dialog: an alert is accepted when the answer is its accept button's text, an action
    /// sheet gets the answer as its choice and a prompt as its text. By default, cancel (null).
    /// </summary>
    public Func<Dialog, string?> Answer { get; set; } = _ => null;

    public MauiApp MauiApp { get; private set; } = null!;
    public Application App { get; private set; } = null!;
    public Window Window { get; private set; } = null!;
    public Shell Shell => (Shell)Window.Page!;

    public PhoneHost(string? preferencesPath = null)
    {
        Preferences = new FilePreferences(preferencesPath ?? Environment.GetEnvironmentVariable("ELTALIX_PREFERENCES")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EltaLix", "preferences.json"));
    }

    public PhoneHost Start()
    {
        DispatcherProvider.SetCurrent(new InlineDispatcherProvider());
        DependencyService.Register<IFontNamedSizeService, FontNamedSizes>();
        EssentialsSetters.SetPreferences(null, Preferences);
        EssentialsSetters.SetConnectivity(null, Connectivity);
        EssentialsSetters.SetSms(null, Sms);
        EssentialsSetters.SetEmail(null, Email);
        EssentialsSetters.SetBrowser(null, Browser);

        MauiApp = MauiProgram.CreateMauiApp();
        var context = new MauiContext(new HostServices(MauiApp.Services, this));
        App = (Application)MauiApp.Services.GetRequiredService<IApplication>();
        Window = (Window)((IApplication)App).CreateWindow(null);
        Window.DescendantAdded += (_, e) => EnablePage(e.Element);
        Window.Handler = new NullHandler(context);
        Shell.Handler = new NullHandler(context);
        foreach (var element in Window.GetVisualTreeDescendants())
            EnablePage(element);

        Shell.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(Shell.CurrentItem))
                BuildCurrentPage();
        };
        BuildCurrentPage();
        return this;
    }

    /// <summary>Builds the current ShellContent page, as the platform's renderer does when it shows it.</summary>
    public Page BuildCurrentPage()
    {
        var content = (IShellContentController)Shell.CurrentItem.CurrentItem.CurrentItem;
        var page = content.Page ?? content.GetOrCreateContent();
        EnablePage(page);
        return page;
    }

    static void EnablePage(object element)
    {
        if (element is Page page)
            page.IsPlatformEnabled = true;
    }

    internal Task<string?> Show(Dialog dialog)
    {
        string? answer = Answer(dialog);
        Console.WriteLine($"[{dialog.Kind}] {dialog.Title}: {dialog.Message} ({string.Join(" / ", dialog.Buttons)}) -> {answer ?? "cancel"}");
        lock (Dialogs)
            Dialogs.Add(dialog);
        return Task.FromResult(answer);
    }
}

/// <summary>The app's services, with the three dialog delegates that the platform serves.</summary>
class HostServices(IServiceProvider inner, PhoneHost host) : IKeyedServiceProvider
{
    public object? GetService(Type serviceType) => inner.GetService(serviceType);

    public object? GetKeyedService(Type serviceType, object? serviceKey) => serviceKey switch
    {
        "Microsoft.Maui.Controls.DisplayAlert" => new Func<Page, AlertArguments, Task<bool>>(async (_, a) =>
            await host.Show(new Dialog("alert", a.Title, a.Message, new[] { a.Accept, a.Cancel }.OfType<string>().ToArray())) is { } answer && answer == (a.Accept ?? a.Cancel)),
        "Microsoft.Maui.Controls.DisplayActionSheet" => new Func<Page, ActionSheetArguments, Task<string?>>((_, a) =>
            host.Show(new Dialog("sheet", a.Title, null, a.Buttons.Append(a.Cancel).OfType<string>().ToArray()))),
        "Microsoft.Maui.Controls.DisplayPrompt" => new Func<Page, PromptArguments, Task<string?>>((_, a) =>
            host.Show(new Dialog("prompt", a.Title, a.Message, new[] { a.Accept, a.Cancel }))),
        _ => ((IKeyedServiceProvider)inner).GetKeyedService(serviceType, serviceKey)
    };

    public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service for {serviceType} keyed {serviceKey}");
}

/// <summary>A handler that draws nothing and hands the element its MauiContext.</summary>
class NullHandler(IMauiContext context) : IViewHandler
{
    public object? PlatformView => null;
    public IElement? VirtualView { get; private set; }
    IView? IViewHandler.VirtualView => VirtualView as IView;
    public IMauiContext? MauiContext => context;
    public bool HasContainer { get; set; }
    public object? ContainerView => null;

    public void SetMauiContext(IMauiContext mauiContext) { }
    public void SetVirtualView(IElement view) => VirtualView = view;
    public void UpdateValue(string property) { }
    public void Invoke(string command, object? args = null) { }
    public void DisconnectHandler() => VirtualView = null;
    public Size GetDesiredSize(double widthConstraint, double heightConstraint) => Size.Zero;
    public void PlatformArrange(Rect frame) { }
}

/// <summary>The font sizes that XAML's named sizes (Small, Medium, Large...) stand for.</summary>
class FontNamedSizes : IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Small => 12,
        NamedSize.Medium => 16,
        NamedSize.Large => 20,
        _ => 14
    };
}

/// <summary>Runs every dispatched action at once, on the calling thread.</summary>
class InlineDispatcherProvider : IDispatcherProvider
{
    static readonly InlineDispatcher dispatcher = new();

    public IDispatcher? GetForCurrentThread() => dispatcher;
}

class InlineDispatcher : IDispatcher
{
    public bool IsDispatchRequired => false;

    public bool Dispatch(Action action)
    {
        action();
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => action());
        return true;
    }

    public IDispatcherTimer CreateTimer() => throw new NotSupportedException("The headless host has no timers.");
}
