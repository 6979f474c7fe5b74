/*
 * Page that binds the injected view model, loads departments each time it is navigated to, and on
 * appearing takes a pending scanned barcode from static Config, decodes it into ItemEntry, then
 * clears it.
 */
using EltaLix.Configuration;
using EltaLix.Service;
using EltaLix.ViewModel;

namespace EltaLix.View;

public partial class AddItemView : ContentPage
{

    public AddItemView(AddItemViewModel viewModel)
	{
        InitializeComponent();
		BindingContext = viewModel;
	}

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        // The cast throws if BindingContext was replaced with another type after construction.
        AddItemViewModel viewModel = (AddItemViewModel)BindingContext;

        viewModel.GetDepartmentsCommand.Execute(null);

        base.OnNavigatedTo(args);
    }
    protected override void OnAppearing()
    {
        if (Config.AddItemBarcodeScanned != null)
        {
            ScannerService service = new ScannerService();
            string barcode = service.BarcodeDecoder(Config.AddItemBarcodeScanned);
            // Clearing it means the barcode fills the entry only once, not on every later
            // appearance.
            Config.AddItemBarcodeScanned = null;
            ItemEntry.Text = barcode;
        }

        base.OnAppearing();
    }
}
