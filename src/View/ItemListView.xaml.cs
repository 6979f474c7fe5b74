/*
 * A MAUI page that shows items from an ItemListViewModel and, on each visit, either reloads
 * everything or repeats the current search. When a scanned barcode is waiting in Config,
 * OnAppearing decodes it, searches for it and sets Config.RecentlySearched, which makes
 * OnNavigatedTo skip its own search; OnNavigatedTo then clears that flag. Leaving the page empties
 * the list. Two toggle buttons keep their state in their own label text and ignore presses while
 * the page is busy.
 */
using EltaLix.Common;
using EltaLix.Configuration;
using EltaLix.Model;
using EltaLix.ViewModel;
using Microsoft.Maui.Graphics;

namespace EltaLix.View;

public partial class ItemListView : ContentPage
{
    public ItemListView(ItemListViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        var viewModel = (ItemListViewModel)BindingContext;

        // With no search text, all items are loaded; otherwise the stored text is searched again,
        // unless a barcode search has just run.
        if (viewModel.SearchText == null || viewModel.SearchText == "")
        {
            viewModel.GetItemsCommand.Execute(true);
        }
        else if (Config.RecentlySearched == false)
        {
            viewModel.SearchItemsCommand.Execute(viewModel.SearchText);
        }
        // Set on every visit, so a change to the permissions takes effect on the next navigation.
        if (Config.CurrentPermissions.AddItems == false)
        {
            AddItemButton.IsEnabled = false;
        }
        else
        {
            AddItemButton.IsEnabled = true;
        }
        // Reset so that the next navigation repeats the search as usual.
        Config.RecentlySearched = false;
        base.OnNavigatedTo(args);
    }
    protected override void OnAppearing()
    {
        if (Config.ItemBarcodeScanned != null)
        {
            var viewModel = (ItemListViewModel)BindingContext;
            var scannerService = new Service.ScannerService();
            var decodedBarcode = scannerService.BarcodeDecoder(Config.ItemBarcodeScanned);
            // Cleared straight after decoding, so the same scan is not searched again on a later
            // appearance.
            Config.ItemBarcodeScanned = null;
            Config.RecentlySearched = true;
            viewModel.SearchText = decodedBarcode;
            viewModel.SearchItemsCommand.Execute(decodedBarcode);
        }
		StatusBar.SetStatusBar(this.BottomText);
        base.OnAppearing();
    }
    protected override void OnDisappearing()
    {
        var viewModel = (ItemListViewModel)BindingContext;
        // The list is rebuilt by OnNavigatedTo when the page is shown again.
        viewModel.Items.Clear();
        base.OnDisappearing();
    }

    void ActiveButtonPressed(object sender, EventArgs e)
    {
        if (IsBusy)
        {
            return;
        }
        // The label text is the toggle state: "Active" switches to "InActive" with a white
        // background and black text, and any other label switches back to blue with white text.
        if (ActiveButton.Text == "Active")
        {
            ActiveButton.BackgroundColor = Colors.White;
            ActiveButton.TextColor = Colors.Black;
            ActiveButton.Text = "InActive";
        }
        else
        {
            ActiveButton.BackgroundColor = Color.FromRgb(0, 122, 204);
            ActiveButton.TextColor = Colors.White;
            ActiveButton.Text = "Active";
        }
    }
    void AZButtonPressed(object sender, EventArgs e)
    {
        if (IsBusy)
        {
            return;
        }
        if (AZButton.Text == "A-Z")
        {
            AZButton.Text = "Z-A";
        }
        else
        {
            AZButton.Text = "A-Z";
        }
    }
}
