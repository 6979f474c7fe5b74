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
        // list.
        if (viewModel.Perms.Count == 0)
        {
            viewModel.GetPermissionGroupsCommand.Execute(null);
        }
        // Seeds the picker's selection from the user's stored group on every arrival; leaving
        // resets it to an empty PermissionGroup, or the picker to null, so each visit starts from
        // the user's own group.
        viewModel.SelectedPermissionGroup ??= new PermissionGroup();
        viewModel.SelectedPermissionGroup.Desc = viewModel.User.PermissionGroup;
        viewModel.SelectedPermissionGroup.PermissionGroupId =
            viewModel.User.PermissionGroupId;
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
