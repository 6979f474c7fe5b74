// Stand-in for BarcodeScanner.Mobile.Maui, the camera barcode scanner that no registry here serves:
// only the members EltaLix calls. There is no camera: Detect puts codes in front of the lens, and
// OnDetected reports those whose format was set as supported.
namespace BarcodeScanner.Mobile;

[Flags]
public enum BarcodeFormats
{
    Code128 = 1,
    Code39 = 2,
    Ean13 = 4,
    Ean8 = 8,
    QRCode = 16,
    Upca = 32,
    Upce = 64,
    Pdf417 = 128
}

public enum CameraFacing
{
    Back,
    Front
}

public class BarcodeResult
{
    public string DisplayValue { get; set; } = "";
    public BarcodeFormats BarcodeFormat { get; set; }
    public string BarcodeType { get; set; } = "";
}

public class OnDetectedEventArg : EventArgs
{
    public List<BarcodeResult> BarcodeResults { get; set; } = new();
}

public static class Methods
{
    internal static BarcodeFormats SupportedFormats { get; private set; }

    public static void SetSupportBarcodeFormat(BarcodeFormats formats) => SupportedFormats = formats;

    // The stand-in camera is always allowed.
    public static Task<bool> AskForRequiredPermission() => Task.FromResult(true);
}

public class CameraView : View
{
    public bool TorchOn { get; set; }
    public CameraFacing CameraFacing { get; set; }
    public bool VibrationOnDetected { get; set; }

    public event EventHandler<OnDetectedEventArg>? OnDetected;

    public void Detect(params BarcodeResult[] results)
    {
        var supported = results.Where(r => (r.BarcodeFormat & Methods.SupportedFormats) != 0).ToList();
        if (supported.Count > 0)
            OnDetected?.Invoke(this, new OnDetectedEventArg { BarcodeResults = supported });
    }
}
