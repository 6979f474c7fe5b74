using EltaLix.ViewModel;

namespace EltaLix.View;

public partial class ItemDetailedView : ContentPage
{
	public ItemDetailedView(ItemDetailedViewModel viewModel)
	{
		InitializeComponent();
        BindingContext = viewModel;
	}

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        ItemDetailedViewModel vm = (ItemDetailedViewModel)BindingContext;
        // Departments are fetched only while Deps is empty, so returning to this page keeps the
        // loaded list instead of reloading.
        if(vm.Deps.Count == 0)
        { 
            vm.GetDepartmentsCommand.Execute(null);
        }
        // The selection is seeded from the item's department on every arrival, as leaving resets
        // it to an empty Department, or the picker to null.
        vm.SelectedDepartment ??= new Model.Department();
        vm.SelectedDepartment.Desc = vm.Item.Department;
        vm.SelectedDepartment.DepartmentId = vm.Item.DepartmentId;

        base.OnNavigatedTo(args);
    }

    protected override void OnAppearing()
    {
        // Checked on every appearance, so a permission change applies without rebuilding the page.
        if (Configuration.Config.CurrentPermissions.EditItems == false)
        {
            SaveItemButton.IsEnabled = false;
        }
        else
        {
            SaveItemButton.IsEnabled = true;
        }

        base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        ItemDetailedViewModel vm = (ItemDetailedViewModel)BindingContext;
        // A fresh Department replaces the selection on leaving, so the next item opened does not
        // show the previous item's department.
        vm.SelectedDepartment = new Model.Department();
        base.OnDisappearing();
    }

}
