// Stand-in for CommunityToolkit.Maui's Popup, which no registry here serves: only the members EltaLix
// calls. A popup is shown as a modal page over the page that opens it, and its Close result is handed
// back to the caller of ShowPopupAsync.
using Microsoft.Maui.Graphics;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]

namespace CommunityToolkit.Maui.Views;

public class Popup : ContentView
{
    public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(Popup), Colors.White);

    TaskCompletionSource<object?>? closed;
    ContentPage? host;

    public Color Color
    {
        get => (Color)GetValue(ColorProperty);
        set => SetValue(ColorProperty, value);
    }

    public Size Size { get; set; }

    public async void Close(object? result)
    {
        if (host != null)
        {
            await host.Navigation.PopModalAsync();
            host.Content = null;
            host = null;
        }
        closed?.TrySetResult(result);
    }

    internal async Task<object?> Show(Page page)
    {
        closed = new TaskCompletionSource<object?>();
        host = new ContentPage { Content = this, BackgroundColor = Color };
        await page.Navigation.PushModalAsync(host);
        return await closed.Task;
    }
}

public static class PopupExtensions
{
    public static Task<object?> ShowPopupAsync(this Page page, Popup popup) => popup.Show(page);
}
