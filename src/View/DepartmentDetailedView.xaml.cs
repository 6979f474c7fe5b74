/*
 * Page bound to the shared department view model; each time it appears, it enables its save button
 * only when the current permissions allow editing departments.
 */
using EltaLix.Configuration;
using EltaLix.ViewModel;

namespace EltaLix.View;

public partial class DepartmentDetailedView : ContentPage
{
    public DepartmentDetailedView(DepartmentDetailedViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    protected override void OnAppearing()
    {
        if (!Config.CurrentPermissions.EditDepartments)
        {
            SaveDepartmentButton.IsEnabled = false;
        }
        else
        {
            SaveDepartmentButton.IsEnabled = true;
        }
        base.OnAppearing();
    }
}
