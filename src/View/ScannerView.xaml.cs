/*
 * Limits barcode detection to a fixed set of formats and binds the view model it is given. It also
 * offers buttons to close the page, toggle the torch and switch between the front and back
 * cameras. On a detection, it stores the first result in a shared Config slot chosen by scan mode
 * and the page that opened the scanner, then closes itself once.
 */
using BarcodeScanner.Mobile;
using EltaLix.Configuration;
using EltaLix.ViewModel;

namespace EltaLix.View;

public partial class ScannerView : ContentPage
{
    /// <summary>
    /// Set just before popping so that later detections during navigation are ignored; it is never
    /// reset, so one page instance handles one scan.
    /// </summary>
    bool closing;

	public ScannerView(ScannerViewModel viewModel)
	{
		InitializeComponent();

        Methods.SetSupportBarcodeFormat(BarcodeFormats.Code128 | BarcodeFormats.Code39 | BarcodeFormats.Ean13
                                        | BarcodeFormats.Ean8 | BarcodeFormats.QRCode | BarcodeFormats.Upca
                                        | BarcodeFormats.Upce | BarcodeFormats.Pdf417);

        BindingContext = viewModel;
    }

    async void CancelButton_Clicked(object sender, EventArgs e)
    {
        await Navigation.PopModalAsync();
    }

    void FlashlightButton_Clicked(object sender, EventArgs e)
    {
        Camera.TorchOn = !Camera.TorchOn;
    }

    void SwitchCameraButton_Clicked(object sender, EventArgs e)
    {
        Camera.CameraFacing = Camera.CameraFacing == CameraFacing.Back
                                ? CameraFacing.Front : CameraFacing.Back; 
    }

    void Scanning(object sender, OnDetectedEventArg e)
    {
        // The camera may report again before the page has closed; only the first report is taken.
        if (closing)
            return;
        var results = e.BarcodeResults;

        // The text is used only to test whether any result arrived: with zero results it stays
        // empty, no Config slot is written and First() is not called.
        var str = string.Empty;

        for (var i = 0; i < results.Count; i++)
        {
            str += $"Type : {results[i].BarcodeType}, Value : {results[i].DisplayValue}{Environment.NewLine}";
        }

        ScannerViewModel viewModel = (ScannerViewModel)BindingContext;

        // Barcode mode takes barcodes for the item list or add-item form; QR mode takes QR codes
        // for the main menu. Any other mode leaves the page open.
        if(viewModel.ScanningType == ScanningTypes.DetectBarCodes)
        {
            // The PreviousPage text picks the target slot; an unlisted page writes nothing, yet
            // the scanner page still closes.
            if(viewModel.PreviousPage.ToString() == "ItemListView" && str != string.Empty)
	            Config.ItemBarcodeScanned = e.BarcodeResults.First();
            if(viewModel.PreviousPage.ToString() == "AddItemView" && str != string.Empty)
	            Config.AddItemBarcodeScanned = e.BarcodeResults.First();
            closing = true;
            Shell.Current.Navigation.PopAsync();
        }
        
        if(viewModel.ScanningType == ScanningTypes.DetectQrCodes)
        {
			if(viewModel.PreviousPage.ToString() == "MainMenuView" && str != string.Empty)
                Config.QRCodeScanned = e.BarcodeResults.First();

            closing = true;
            Shell.Current.Navigation.PopAsync();
        }
    }
}
