/*
 * Holds the previous page and scanning type handed in through Shell navigation query parameters
 * "Nav" and "ScanningType".
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Controls;

namespace EltaLix.ViewModel;

[QueryProperty(nameof(PreviousPage), "Nav")]
[QueryProperty(nameof(ScanningType), "ScanningType")]
public partial class ScannerViewModel : BaseViewModel
{
    [ObservableProperty]
    object previousPage;

    [ObservableProperty]
    ScanningTypes scanningType;

    public ScannerViewModel()
    {

    }
}
