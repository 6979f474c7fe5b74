using EltaLix.Configuration;
using EltaLix.Model;
using EltaLix.ViewModel;

namespace EltaLix.View;

public partial class UserDetailedView : ContentPage
{
    public UserDetailedView(UserDetailedViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        var viewModel = (UserDetailedViewModel) BindingContext;

        // Perms is empty only on first arrival, so groups load once and later navigations keep the
        // list and the current selection.
        if (viewModel.Perms.Count == 0)
        {
            viewModel.GetPermissionGroupsCommand.Execute(null);
            // Seeds the picker's selection from the user's stored group; it is reset to an empty
            // PermissionGroup on leaving, so the next visit starts clean.
            viewModel.SelectedPermissionGroup.Desc = viewModel.User.PermissionGroup;
            viewModel.SelectedPermissionGroup.PermissionGroupId =
                viewModel.User.PermissionGroupId;
        }
        base.OnNavigatedTo(args);
    }

    protected override void OnAppearing()
    {
        // Checked on every appearance, so a permission change takes effect on return.
        if (!Config.CurrentPermissions.EditUsers)
        {
            SaveUserButton.IsEnabled = false;
        }
        else
        {
            SaveUserButton.IsEnabled = true;
        }
        base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        var viewModel = (UserDetailedViewModel) BindingContext;
        viewModel.SelectedPermissionGroup = new PermissionGroup();
        base.OnDisappearing();
    }
}
