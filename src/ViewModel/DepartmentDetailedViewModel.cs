/*
 * Edits one department received through Shell navigation and offers two server actions on it
 * through DepartmentService: saving the department and applying it to all items in that
 * department. Both follow one pattern: skip if IsBusy is set, check for internet, call the service
 * with IsBusy raised, then report success or failure with an alert from the finally block.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Networking;
using EltaLix.Model;
using EltaLix.Service;
using System.Threading.Tasks;

namespace EltaLix.ViewModel;

[QueryProperty(nameof(Department), nameof(Department))]
public partial class DepartmentDetailedViewModel : BaseViewModel
{
    private readonly DepartmentService departmentService;
    private readonly IConnectivity connectivity;

    /// <summary>
    /// Filled by Shell from the "Department" navigation parameter named in the QueryProperty
    /// attribute; DepartmentListViewModel.GoToDetailsAsync passes it under that key.
    /// </summary>
    [ObservableProperty]
    Department department;

    public RelayCommand SaveCommand { get; private set; }
    public RelayCommand UpdateAllItemsCommand { get; private set; }
    public DepartmentDetailedViewModel(DepartmentService departmentService, IConnectivity connectivity)
    {
        SaveCommand = new RelayCommand(async () => await SaveDepartment());
        UpdateAllItemsCommand = new RelayCommand(async () => await UpdateAllItems());
        this.departmentService = departmentService;
        this.connectivity = connectivity;
    }
    async Task SaveDepartment()
    {
        // Both commands check and set the same IsBusy flag, so a save and an update-all cannot run
        // at the same time.
        if (IsBusy)
            return;
        bool result = false;
        try
        {
            if (connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Shell.Current.DisplayAlert("Internet Issue!", $"Check your Internet Connection and Try again.", "Ok");
                // The finally block still runs after this return, so a "Failed" alert follows the
                // connectivity alert. An exception also leaves result false and gives both the
                // error alert and the failure alert.
                return;
            }
            IsBusy = true;
            result = await departmentService.UpdateDepartment(Department);
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error!", "Unable to save Department: " + ex.Message, "Ok");
        }
        finally
        {
            IsBusy = false;
            if (result)
            {
                await Shell.Current.DisplayAlert("Success", $"Updated Department {Department.Desc}", "Ok");
            }
            else
            {
                await Shell.Current.DisplayAlert("Failed", $"Unable to save Department {Department.Desc}", "Ok");
            }
        }
    }

    /// <summary>
    /// Same flow as SaveDepartment, but calls UpdateAllItemsInDepartment; success only shows an
    /// alert and does not navigate.
    /// </summary>
    async Task UpdateAllItems()
    {
        if (IsBusy)
            return;
        bool result = false;
        try
        {
            if (connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Shell.Current.DisplayAlert("Internet Issue!", $"Check your Internet Connection and Try again.", "Ok");
                return;
            }
            IsBusy = true;
            result = await departmentService.UpdateAllItemsInDepartment(Department);
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error!", "Unable to save Update items in Department: " + ex.Message, "Ok");
        }
        finally
        {
            IsBusy = false;
            if (result)
            {
                await Shell.Current.DisplayAlert("Success", $"Updated Items in Department {Department.Desc}", "Ok");
            }
            else
            {
                await Shell.Current.DisplayAlert("Failed", $"Unable to update items in Department {Department.Desc}", "Ok");
            }
        }
    }
}
