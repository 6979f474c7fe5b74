/*
 * Page whose XAML bindings resolve against a view model passed to its constructor.
 */
using EltaLix.ViewModel;

namespace EltaLix.View;

public partial class AddDepartmentView : ContentPage
{
	public AddDepartmentView(AddDepartmentViewModel viewModel)
	{
		InitializeComponent();
		// Set after InitializeComponent, so the loaded XAML bindings use this view model.
		BindingContext = viewModel;
    }
}
