using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Controls;

namespace EltaLix.ViewModel;

[QueryProperty(nameof(PreviousPage), "Nav")]
[QueryProperty(nameof(DetectBarcodes), "ScanningType")]
public partial class ScannerViewModel : BaseViewModel
{
    [ObservableProperty]
    object previousPage;

    [ObservableProperty]
    int detectBarcodes;

    public ScannerViewModel()
    {

    }
}
