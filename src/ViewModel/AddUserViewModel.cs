using System;
using System.Collections.Generic;
using EltaLix.Configuration;
using EltaLix.Common;
using EltaLix.Model;
using EltaLix.Service;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Threading.Tasks;
using Microsoft.Maui.Networking;
using System.Linq;
using System.Text.Json;

namespace EltaLix.ViewModel
{
    public partial class AddUserViewModel : BaseViewModel
    {
        private readonly UserService userService;
        private readonly IConnectivity connectivity;
        [ObservableProperty]
        User newUser;
        [ObservableProperty]
        PermissionGroup selectedPermission;
        [ObservableProperty]
        List<PermissionGroup> permissionGroups = new();

        public RelayCommand AddUserCommand { get; private set; }
        public RelayCommand GetPermissionGroupCommand { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public AddUserViewModel(UserService userService, IConnectivity connectivity)
        {
            AddUserCommand = new(async() => await AddUser());
            GetPermissionGroupCommand = new(async () => await GetPermissionGroups());

            NewUser = new();
            NewUser.IsActive = true;

            this.userService = userService;
            this.connectivity = connectivity;
        }

        /// <summary>
        /// Binded to Button AddUserButton, gets user inputted values in XAML and adds it to database
        /// through userService, then clears some inputs for ease of use
        /// </summary>
        /// <returns></returns>
        async Task AddUser()
        {
            // With no permission group chosen the add is dropped silently, with no alert, before
            // the busy check.
            if (SelectedPermission == null)
            {
                return;
            }

            // Copies the picked group's description and id onto the user so that RequiredFields
            // sees a non-null PermissionGroup unless Desc itself is null.
            NewUser.PermissionGroup = SelectedPermission.Desc;
            NewUser.PermissionGroupId = SelectedPermission.PermissionGroupId;
            
            if (IsBusy)
                return;

            bool result = false;

            try
            {
                // An offline or failed attempt still runs the finally block, but result stays
                // false, so the form keeps its inputs.
                if (connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    await Shell.Current.DisplayAlert("Internet Issue!", "Check your Internet Connection and Try Again.", "Ok");
                    return;
                }
                IsBusy = true;

                // Adding user
                if (!RequiredFields())
                {
                    await Shell.Current.DisplayAlert("Failed", "Unable to add new user, missing Username, Password, Firstname, Password, and/or PermissionGroup", "Ok");
                    return;
                }
                // The full user list is fetched on every add so the duplicate check runs against
                // current server data, not a cached list.
                List<User> allUsers = await userService.GetUsers();

                // Compares user names with exact, case-sensitive string equality, so "Bob" and
                // "bob" count as different users.
                if (DoesUserExist(allUsers))
                {
                    await Shell.Current.DisplayAlert("Failed!", "Username already exists, please choose another username", "Ok");
                    return;
                }

                NewUser.StoreNum = Config.Store.StoreNum;
                // The plain-text password is replaced by its hash on a copy, which is sent to the
                // service, so the form keeps the typed password for a retry.
                var hashedUser = JsonSerializer.Deserialize<User>(JsonSerializer.Serialize(NewUser));
                hashedUser.Password = Hashing.HashPassword(NewUser.Password) ;
                result = await userService.AddUser(hashedUser);
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Error!", $"Unable to add user: {ex.Message}", "Ok");
            }
            finally
            {
                IsBusy = false;

                // Only a confirmed add resets the form, and the fresh user gets IsActive true to
                // match the constructor's default.
                if (result)
                {
                    await Shell.Current.DisplayAlert("Success", $"New user {NewUser.UserName} added", "Ok");
                    NewUser = new();
                    NewUser.IsActive = true;
                }
            }
        }


        /// <summary>
        /// Checks that all required fields are set, which display a marker in the UI
        /// </summary>
        /// <returns>Bool if fields are inputted</returns>
        bool RequiredFields()
        {
            return NewUser.FirstName != null && NewUser.FirstName != "" &&
                NewUser.UserName != null && NewUser.UserName != "" &&
                NewUser.Password != null && NewUser.Password != "" && NewUser.PermissionGroup != null;
        }


        /// <summary>
        /// Used to check if a user exists on a given user list
        /// </summary>
        /// <param name="AllUsers"></param>
        /// <returns></returns>
        public bool DoesUserExist(List<User> AllUsers)
        {
            // Returns false for an empty list; a null UserName on both sides counts as a match.
            return AllUsers.Any(p => p.UserName == NewUser.UserName);
        }
        async Task GetPermissionGroups()
        {
            PermissionGroups = await new PermissionGroupService().GetPermissionGroups();
        }
    }
}
