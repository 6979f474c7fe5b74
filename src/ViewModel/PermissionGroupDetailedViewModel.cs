/*
 * Edits one permission group received through Shell navigation and saves it through
 * PermissionGroupService. The QueryProperty attribute fills PermissionGroup from the
 * "PermissionGroup" navigation parameter, and SaveCommand sends that object to
 * UpdatePermissionGroup once internet access is confirmed.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EltaLix.Configuration;
using EltaLix.Model;
using EltaLix.Service;

namespace EltaLix.ViewModel
{
    [QueryProperty("PermissionGroup", "PermissionGroup")]
    public partial class PermissionGroupDetailedViewModel : BaseViewModel
    {
        readonly PermissionGroupService permissionGroupService;
        readonly IConnectivity connectivity;

        [ObservableProperty]
        PermissionGroup permissionGroup;

        public RelayCommand SaveCommand { get; private set; }

        public PermissionGroupDetailedViewModel(PermissionGroupService permissionGroupService, IConnectivity connectivity)
        {
            SaveCommand = new RelayCommand(async () => await SavePermissionGroup());
            this.permissionGroupService = permissionGroupService;
            this.connectivity = connectivity;
        }

        async Task SavePermissionGroup()
        {
            if (IsBusy)
                return;

            // Stays false unless the update call returns true, so an exception shows the error
            // alert and then the Failed alert.
            bool result = false;
            try
            {
                if (connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    await Shell.Current.DisplayAlert("Internet Issue!", "Chck your Internet Connection and try again", "Ok");
                    return;
                }
                IsBusy = true;
                result = await permissionGroupService.UpdatePermissionGroup(PermissionGroup);
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Error!", "Unable to save Permission Group: " + ex.Message, "Ok");
            }
            finally
            {
                IsBusy = false;
                // The outcome alert names the group by its Desc.
                if (result)
                    await Shell.Current.DisplayAlert("Success", "Updated Permission Group " + PermissionGroup.Desc, "Ok");
                else
                    await Shell.Current.DisplayAlert("Failed", "Unable to save Permission Group " + PermissionGroup.Desc, "Ok");
            }
        }

    }
}
