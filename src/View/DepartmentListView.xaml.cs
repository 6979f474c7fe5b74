/*
 * Shows departments through the injected view model and reloads them each time the page is
 * navigated to. Navigation and appearing both set the add button's enabled state from the current
 * permissions, and appearing also passes the bottom text to the shared status bar helper.
 */
using EltaLix.Configuration;
using EltaLix.ViewModel;

namespace EltaLix.View;

public partial class DepartmentListView : ContentPage
{
    public DepartmentListView(DepartmentListViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        // The cast assumes the binding context is still the view model set in the constructor; any
        // other object throws.
        DepartmentListViewModel viewModel = (DepartmentListViewModel)BindingContext;
        viewModel.GetDepartmentsCommand.Execute(null);

        if (!Config.CurrentPermissions.AddDepartments)
        {
            AddDepartmentButton.IsEnabled = false;
        }
        else
        {
            AddDepartmentButton.IsEnabled = true;
        }

        base.OnNavigatedTo(args);
    }

    protected override void OnAppearing()
    {
        Common.StatusBar.SetStatusBar(BottomText);

        if (!Config.CurrentPermissions.AddDepartments)
        {
            AddDepartmentButton.IsEnabled = false;
        }
        else
        {
            AddDepartmentButton.IsEnabled = true;
        }

        base.OnAppearing();
    }

    private void ActiveButtonPressed(object sender, EventArgs e)
    {
        // Taps while the page is busy leave the button unchanged.
        if (IsBusy)
        {
            return;
        }
        else
        {
            // The caption is the toggle's only state: "Active" switches to the white "InActive"
            // look, and any other text switches to the blue "Active" look.
            if (ActiveButton.Text == "Active")
            {
                ActiveButton.BackgroundColor = Colors.White;
                ActiveButton.TextColor = Colors.Black;
                ActiveButton.Text = "InActive";
                return;

            }
            ActiveButton.BackgroundColor = Color.FromRgb(0, 122, 204);
            ActiveButton.TextColor = Colors.White;
            ActiveButton.Text = "Active";
        }
    }

    private void AZButtonPressed(object sender, EventArgs e)
    {
        if (IsBusy)
        {
            return;
        }
        else
        {
            // "A-Z" becomes "Z-A"; any other caption resets to "A-Z".
            if (AZButton.Text == "A-Z")
            {
                AZButton.Text = "Z-A";
                return;
            }
            AZButton.Text = "A-Z";
        }
    }
}
