/*
 * Shows a decimal-input view model in a small popup.
 */
using CommunityToolkit.Maui.Views;
using EltaLix.ViewModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls.Shapes;
using System.Text.Json.Serialization;

namespace EltaLix.View.CustomPopup;

public partial class DecimalInputPopup : Popup
{
    public DecimalInputPopup(DecimalInputViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        Size = viewModel.popupSizeConstant.Small;
        // The view model can close the popup through CloseAction, handing itself back as the
        // popup's result.
        viewModel.CloseAction = () => Close(viewModel);
    }
}
