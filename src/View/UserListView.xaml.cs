/*
 * Shows a user list page whose view model comes from the constructor. Each appearance runs its
 * fetch command, passes the bottom label to the status bar helper and sets the add-user button
 * from current permissions. Two buttons flip their own text while the page isn't busy.
 */
using EltaLix.ViewModel;

namespace EltaLix.View;

public partial class UserListView : ContentPage
{
    public UserListView(UserListViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
    protected override void OnAppearing()
    {
        // This cast relies on the constructor's view model still being the binding context.
        var vm = (UserListViewModel)BindingContext;
        vm.GetUsersCommand.Execute(null);
        Common.StatusBar.SetStatusBar(BottomText);
        // This is re-checked on each appearance, so a permission change applies when the user
        // returns to the page.
        if (!Configuration.Config.CurrentPermissions.AddUsers)
        {
            AddUserButton.IsEnabled = false;
        }
        else
        {
            AddUserButton.IsEnabled = true;
        }
        base.OnAppearing();
    }
    void ActiveButtonPressed(object sender, EventArgs e)
    {
        if (IsBusy)
        {
            return;
        }
        // The text is the button's only state; anything but "Active" switches back to yellow
        // "Active".
        if (ActiveButton.Text == "Active")
        {
            ActiveButton.BackgroundColor = Colors.White;
            ActiveButton.Text = "InActive";
        }
        else
        {
            ActiveButton.BackgroundColor = Color.FromRgb(254, 242, 0);
            ActiveButton.Text = "Active";
        }
    }
    void AZButtonPressed(object sender, EventArgs e)
    {
        if (IsBusy)
        {
            return;
        }
        // Only the label changes here; nothing in this method reorders users.
        if (AZButton.Text == "A-Z")
        {
            AZButton.Text = "Z-A";
        }
        else
        {
            AZButton.Text = "A-Z";
        }
    }
}
