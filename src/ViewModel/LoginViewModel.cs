/*
 * Signs a user in against the selected store and clears the session on sign out, exposing both as
 * async commands for the view. Login first fetches the store info into Config.Store, then
 * validates the entered credentials using that store's LogInCredentialsType. Only an active user
 * is stored in Config.CurrentUser, and only then are its permissions loaded. Both commands return
 * at once while IsBusy is set, and both require internet access before changing anything.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EltaLix.Configuration;
using EltaLix.Model;
using EltaLix.Service;

namespace EltaLix.ViewModel
{
    public partial class LoginViewModel : BaseViewModel
    {
        /// <summary>
        /// Injected by the constructor and used only by Login.
        /// </summary>
        StoreService storeService;
        UserService userService;
        PermissionGroupService permissionGroupService;
        IConnectivity connectivity;

        /// <summary>
        /// Login and Logout only ever clear this flag; nothing in this class sets it to true.
        /// </summary>
        [ObservableProperty]
        bool isRefresing;

        [ObservableProperty]
        string username = "";

        [ObservableProperty]
        string password = "";

        [ObservableProperty]
        bool isLoggedIn;

        /// <summary>
        /// Kept as the opposite of IsLoggedIn; it starts true so the view opens in the signed-out
        /// state.
        /// </summary>
        [ObservableProperty]
        bool isLoggedOut = true;

        public LoginViewModel(StoreService storeService, UserService userService, PermissionGroupService permissionGroupService, IConnectivity connectivity)
        {
            LoginCommand = new AsyncRelayCommand(async () => await Login());
            LogoutCommand = new AsyncRelayCommand(async () => await Logout());
            Title = "Login";
            this.storeService = storeService;
            this.userService = userService;
            this.permissionGroupService = permissionGroupService;
            this.connectivity = connectivity;
        }

        public AsyncRelayCommand LoginCommand { get; private set; }
        public AsyncRelayCommand LogoutCommand { get; private set; }

        private async Task Login()
        {
            // Ignores a second tap while an attempt is still running.
            if (IsBusy)
                return;
            if (connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Shell.Current.DisplayAlert("Not Online", "Check your internet connection and try again", "Okay");
                return;
            }

            IsBusy = true;
            // Waits 500 ms after IsBusy is raised and before the first network call.
            await Task.Delay(500);

            try
            {
                // The store must be loaded first because Validate reads
                // Config.Store.LogInCredentialsType; a null store ends the attempt with no alert.
                var store = await storeService.GetStoreInfo();
                if (store != null)
                    Config.Store = store;
                else
                {
                    IsBusy = false;
                    return;
                }

                User? foundUser = null;
                (Config.IsLoggedIn, foundUser) = await userService.Validate(Username, Password, Config.Store.LogInCredentialsType);

                // Passing validation is not enough: an inactive user falls to the else branch,
                // sees Invalid Credentials, and Config.IsLoggedIn is reset to false.
                if (Config.IsLoggedIn && foundUser != null && foundUser.IsActive)
                {
                    Config.CurrentUser = foundUser;
                    // Permissions load before the view flags flip, so if this throws, the catch
                    // block undoes the sign-in.
                    await permissionGroupService.getPermission(foundUser);

                    IsLoggedIn = true;
                    IsLoggedOut = false;
                    IsBusy = false;
                    IsRefresing = false;
                    // Both fields are cleared once the user is signed in.
                    Username = "";
                    Password = "";
                }
                else
                {
                    Config.IsLoggedIn = false;
                    // Only the password is cleared, so the username stays for a retry.
                    Password = "";
                    await Shell.Current.DisplayAlert("Notice!", "Invalid Credentials", "Ok");
                }
            }
            catch (Exception ex)
            {
                // A failure after validation, such as loading permissions, leaves no one signed in.
                Config.IsLoggedIn = false;
                Config.CurrentUser = null;
                await Shell.Current.DisplayAlert("Error!", "Unable to connect to store: " + ex.Message, "Ok");
            }
            finally
            {
                // Runs on every path, including the early return for a null store.
                IsBusy = false;
                IsRefresing = false;
            }
        }

        private async Task Logout()
        {
            if (IsBusy)
                return;

            // Here the delay comes before the connectivity check, and IsBusy is not yet raised.
            await Task.Delay(500);
            if (connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Shell.Current.DisplayAlert("Not Online", "Check your internet connection and try again", "Okay");
                return;
            }

            IsBusy = true;
            // Clears the user, permissions and cached users, departments and permission groups
            // from Config. The store and URL are kept.
            Config.CurrentUser = null;
            Config.IsLoggedIn = false;
            Config.CurrentPermissions = null;

            Config.Users = null;
            Config.Departments = null;
            Config.PermissionGroups = null;

            IsLoggedIn = false;
            IsLoggedOut = true;
            IsBusy = false;
            IsRefresing = false;
            Username = "";
            Password = "";

            await Shell.Current.DisplayAlert("Notice!", "Logged Out", "Ok");
        }
    }

}
