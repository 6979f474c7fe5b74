/*
 * Page bound to an injected AddUserViewModel, which it asks to load permission groups when the
 * page is navigated to.
 */
using EltaLix.ViewModel;

namespace EltaLix.View;

public partial class AddUserView : ContentPage
{
	public AddUserView(AddUserViewModel viewModel)
	{
		InitializeComponent();
        BindingContext = viewModel;
	}
    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        var viewModel = (AddUserViewModel)BindingContext;
        // This runs on every arrival at the page, so the groups are fetched again each time.
        viewModel.GetPermissionGroupCommand.Execute(null);
        base.OnNavigatedTo(args);
    }

}
