/*
 * Page bound to its injected view model: each navigation here runs the permission-group load
 * command with true, and each appearance hands BottomText to the shared status-bar setter.
 */
using EltaLix.ViewModel;

namespace EltaLix.View;

public partial class PermissionGroupListView : ContentPage
{
	public PermissionGroupListView(PermissionGroupListViewModel viewModel)
	{
		InitializeComponent();
        BindingContext = viewModel;
	}

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
		// The cast throws if BindingContext has been replaced by another type.
		var viewModel = (PermissionGroupListViewModel)BindingContext;
		viewModel.GetPermissionGroupsCommand.Execute(true);
        base.OnNavigatedTo(args);
    }

    protected override void OnAppearing()
    {
        Common.StatusBar.SetStatusBar(BottomText);
        base.OnAppearing();
    }
}
