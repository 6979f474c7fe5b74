/*
 * Unit-checks two rules without the UI: ScannerService.BarcodeDecoder, which normalises a scanned
 * code according to the flags on Config.Store, and DecimalInputViewModel's checks on an entered
 * amount. The assembly attribute turns off parallel test runs, since tests across the project set
 * shared static state such as Config.Store, Config.Url and CultureInfo.CurrentCulture.
 */
using BarcodeScanner.Mobile;
using EltaLix.Configuration;
using EltaLix.Model;
using EltaLix.Service;
using EltaLix.ViewModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EltaLix.Tests;

public class RuleTests
{
    [Theory]
    // UPC-A and EAN-13: leading and check digits kept or dropped by the store's settings.
    [InlineData(BarcodeFormats.Upca, "012345678905", "UPCALead,UPCACheck", "012345678905")]
    [InlineData(BarcodeFormats.Upca, "012345678905", "", "1234567890")]
    [InlineData(BarcodeFormats.Ean13, "4006381333931", "EAN13Check", "006381333931")]
    // UPC-E kept as it is, less its leading and check digits.
    [InlineData(BarcodeFormats.Upce, "01234505", "", "123450")]
    // UPC-E expanded to UPC-A by its sixth digit: 0-2, 3, 4, 5-9.
    [InlineData(BarcodeFormats.Upce, "01234505", "UPCEExpand,UPCALead,UPCACheck", "012000003455")]
    [InlineData(BarcodeFormats.Upce, "01234535", "UPCEExpand,UPCALead,UPCACheck", "012300000455")]
    [InlineData(BarcodeFormats.Upce, "01234545", "UPCEExpand,UPCALead,UPCACheck", "012340000055")]
    [InlineData(BarcodeFormats.Upce, "01234575", "UPCEExpand", "1234500007")]
    // EAN-8 kept, or expanded to the thirteen digits of EAN-13 with five leading zeros.
    [InlineData(BarcodeFormats.Ean8, "96385074", "EAN8Lead", "9638507")]
    [InlineData(BarcodeFormats.Ean8, "96385074", "EAN8Expand,EAN13Lead,EAN13Check", "0000096385074")]
    public void BarcodeDecoderNormalisesByStoreSettings(BarcodeFormats format, string value, string settings, string expected)
    {
        // Each listed setting is a bool property of Store that is set to true by reflection, and
        // an empty list sets none. With none set, 012345678905 loses its leading 0 and check digit
        // 5 and becomes 1234567890.
        var store = new Store();
        foreach (var setting in settings.Split(',', StringSplitOptions.RemoveEmptyEntries))
            typeof(Store).GetProperty(setting)!.SetValue(store, true);
        // The decoder reads the store settings from the static Config.Store.
        Config.Store = store;

        Assert.Equal(expected, new ScannerService().BarcodeDecoder(new BarcodeResult { DisplayValue = value, BarcodeFormat = format }));
    }

    [Fact]
    public void BarcodeDecoderKeepsTheValueWithoutAStore()
    {
        // With no store, the scanned value comes back unchanged.
        Config.Store = null;
        Assert.Equal("012345678905", new ScannerService().BarcodeDecoder(new BarcodeResult { DisplayValue = "012345678905", BarcodeFormat = BarcodeFormats.Upca }));
    }

    [Theory]
    [InlineData("11", 10, null, null, false, "Amount exceeds maximum of 10.00")]
    [InlineData("3", null, 5, null, false, "Amount is less than minimum of 5.00")]
    [InlineData("2", null, null, 3, false, "Expected amount is 3.00")]
    [InlineData("2.5", null, null, null, true, "Amount must be a whole number.")]
    [InlineData("abc", null, null, null, false, "Invalid amount.")]
    public void DecimalInputRefusesAndStaysOpen(string text, int? max, int? min, int? exact, bool whole, string error)
    {
        bool closed = false;
        // Each case sets one limit. ErrorString is already filled in from the properties before Ok
        // runs. Ok then leaves Result false, the close action uncalled and Amount at 0.
        var viewModel = new DecimalInputViewModel(null)
        {
            AmountStr = text, MaxAmount = max, MinAmount = min, ExactAmount = exact, RequireWholeNumber = whole,
            CloseAction = () => closed = true
        };

        Assert.Equal(error, viewModel.ErrorString);
        viewModel.Ok();
        Assert.False(viewModel.Result);
        Assert.False(closed);
        Assert.Equal(0.00M, viewModel.Amount);
    }

    [Fact]
    public void DecimalInputAcceptsAWholeNumberAndCloses()
    {
        bool closed = false;
        // 4 is a whole number under the maximum of 10, so Ok accepts it, calls CloseAction and
        // sets Amount.
        var viewModel = new DecimalInputViewModel(null) { AmountStr = "4", RequireWholeNumber = true, MaxAmount = 10, CloseAction = () => closed = true };

        viewModel.Ok();

        Assert.True(viewModel.Result);
        Assert.True(closed);
        Assert.Equal(4M, viewModel.Amount);
    }
}
