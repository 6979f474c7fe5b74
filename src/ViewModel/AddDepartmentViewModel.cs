/*
 * Collects a new department through the bound NewDepartment object and submits it to
 * DepartmentService when AddDepartmentCommand runs. IsBusy blocks overlapping submissions and the
 * network is checked before the call. Each attempt that gets past the busy check ends with an
 * alert. On success the form object is replaced and the page is popped.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Networking;
using EltaLix.Model;
using EltaLix.Service;
using System.Threading.Tasks;

namespace EltaLix.ViewModel;
public partial class AddDepartmentViewModel : BaseViewModel
{
    private readonly DepartmentService departmentService;
    private readonly IConnectivity connectivity;

    [ObservableProperty]
    Department newDepartment = new();

    public RelayCommand AddDepartmentCommand { get; private set; }
    public AddDepartmentViewModel(DepartmentService departmentService, IConnectivity connectivity)
    {
        AddDepartmentCommand = new RelayCommand(async () => await AddDepartment());
        this.departmentService = departmentService;
        this.connectivity = connectivity;
        NewDepartment = new Department();
    }

    private async Task AddDepartment()
    {
        // Returns silently while a submission is in progress, before the try block, so no alert is
        // shown.
        if (IsBusy)
            return;
        bool result = false;
        try
        {
            if (connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Shell.Current.DisplayAlert("Internet Issue!", "Check your Internet Connection and Try Again.", "Ok");
                // The finally block still runs after this return with result false, so the
                // "Failed" alert follows the connectivity alert.
                return;
            }
            IsBusy = true;
            result = await departmentService.AddDepartment(NewDepartment);
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error!", "Unable to add department: " + ex.Message, "Ok");
        }
        finally
        {
            IsBusy = false;
            if (result)
            {
                await Shell.Current.DisplayAlert("Success", $"New department {NewDepartment.Desc} added", "Ok");
                // A fresh Department clears the form; the success message above reads Desc before
                // this reset.
                NewDepartment = new Department();
                await Shell.Current.Navigation.PopAsync();
            }
            else
            {
                await Shell.Current.DisplayAlert("Failed", $"Unable to add department {NewDepartment.Desc}", "Ok");
            }
        }
    }
}
