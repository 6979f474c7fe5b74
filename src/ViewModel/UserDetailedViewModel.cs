using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Networking;
using EltaLix.Common;
using EltaLix.Model;
using EltaLix.Service;

namespace EltaLix.ViewModel
{
    [QueryProperty(nameof(User), "User")]
    public partial class UserDetailedViewModel : BaseViewModel
    {
        private readonly UserService userService;
        private readonly IConnectivity connectivity;
        [ObservableProperty]
        User user;
        [ObservableProperty]
        List<PermissionGroup> perms = new();
        [ObservableProperty]
        PermissionGroup selectedPermissionGroup = new();
        [ObservableProperty]
        string newPass = "";

        public RelayCommand SaveCommand { get; private set; }
        public RelayCommand GetPermissionGroupsCommand { get; private set; }
        public UserDetailedViewModel(UserService userService, IConnectivity connectivity)
        {
            SaveCommand = new( async() => await SaveUser());
            GetPermissionGroupsCommand = new(async () => await GetPermissionGroups());

            this.userService = userService;
            this.connectivity = connectivity;
        }


        /// <summary>
        /// Saves edits the user made on current user and updates database
        /// </summary>
        /// <returns></returns>
        async Task SaveUser()
        {
            // A save while busy returns before the try, so no alert of any kind is shown.
            if (IsBusy)
                return;

            // An empty group, as the selection is before any pick, keeps the user's group.
            if(SelectedPermissionGroup != null && SelectedPermissionGroup.Desc != null)
            {
                User.PermissionGroupId = SelectedPermissionGroup.PermissionGroupId;
                User.PermissionGroup = SelectedPermissionGroup.Desc;
            }
            // An empty NewPass keeps the stored password unchanged; any other value is hashed and
            // sent as the new password.
            if(NewPass != "")
            {
                // The hash is written to User before the connectivity check, so it stays on the
                // bound object even if the save then fails or is skipped.
                User.Password = Hashing.HashPassword(NewPass);
            }
            bool result = false;

            try
            {
                if (connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    // The finally block also runs on this return, with result false, so the user
                    // sees this alert followed by the "Failed" alert.
                    await Shell.Current.DisplayAlert("Internet Issue!", "Check your Internet Connection and Try again.", "Ok");
                    return;
                }
                IsBusy = true;
                result = await userService.UpdateUser(User);
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Error!", $"Unable to update User: {ex.Message}", "Ok");
            }
            finally
            {
                IsBusy = false;
                if (result)
                {
                    await Shell.Current.DisplayAlert("Success", $"Updated User {User.FirstName}", "Ok");
                }
                else
                {
                    // Shown for an exception, an offline return or a false result from UpdateUser
                    // alike.
                    await Shell.Current.DisplayAlert("Failed", $"Unable to save User {User.FirstName}", "Ok");
                }
            }
        }

        /// <summary>
        /// Checks that all required fields are set, which display a marker in the UI
        /// </summary>
        /// <returns>Bool if fields are inputted</returns>
        public bool RequiredFields()
        {
            // Checks only for empty strings, not null, and is not called by SaveUser.
            return User.UserName != "" && User.FirstName != "" && User.PermissionGroup != null;
        }

        /// <summary>
        /// setups up picker binding
        /// </summary>
        /// <returns></returns>
        async Task GetPermissionGroups()
        {
            Perms = await new PermissionGroupService().GetPermissionGroups();
        }
    }
}
