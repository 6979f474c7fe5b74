/*
 * Page for a permission group, bound to its injected view model; on each appearance, its save
 * button is enabled only if the current permissions allow editing permission groups.
 */
using EltaLix.Configuration;
using EltaLix.ViewModel;

namespace EltaLix.View;

public partial class PermissionGroupDetailedView : ContentPage
{
    public PermissionGroupDetailedView(PermissionGroupDetailedViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    protected override void OnAppearing()
    {
        // Read on every appearance, so a change to the current permissions applies the next time
        // the page shows.
        if (!Config.CurrentPermissions.EditPermissionGroups)
        {
            SavePermissionGroupButton.IsEnabled = false;
        }
        else
        {
            SavePermissionGroupButton.IsEnabled = true;
        }
        base.OnAppearing();
    }
}
