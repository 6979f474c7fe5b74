using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Networking;
using EltaLix.Model;
using EltaLix.Service;

namespace EltaLix.ViewModel
{
    public partial class UserListViewModel : BaseViewModel
    {
        private UserService userService;
        private Microsoft.Maui.Networking.IConnectivity connectivity;
        public ObservableCollection<User> FullUsers { get; } = new();
        public ObservableCollection<User> SearchUsers { get; } = new();
        [ObservableProperty]
        bool isRefreshing;
        [ObservableProperty]
        bool fullRefresh;
        [ObservableProperty]
        string searchText = "";

        bool isActive { get; set; }= true;
        bool isAZ { get;set; } = true;

        public RelayCommand GetUsersCommand { get; private set; }
        public RelayCommand ActiveUsersCommand { get; private set; }
        public RelayCommand AZUsersCommand { get; private set; }
        public Command SearchUsersCommand { get; private set; }
        public RelayCommand AddUserCommand { get; private set; }
        public RelayCommand<User> GoToDetailsCommand { get; private set; }
        public RelayCommand InternalRefresh { get; private set; }


        public UserListViewModel(UserService userService, Microsoft.Maui.Networking.IConnectivity connectivity)
        {
            GetUsersCommand = new (async () => await GetUsers());
            GoToDetailsCommand = new (async (user) => await GoToDetailsAsync(user));
            // Non-null parameters are cast to string, so a bound value of any other type throws
            // here.
            SearchUsersCommand = new Command<object>((object SearchTexted) => Search(SearchTexted));
            AZUsersCommand = new ( () => AZUsers());
            ActiveUsersCommand = new ( () => ActiveUsers());
            AddUserCommand = new ( () => GoToAddUserAsync());
            Title = "Users List";

            this.userService = userService;
            this.connectivity = connectivity;
        }
        
        /// <summary>
        /// API call to get all users through UserService
        /// </summary>
        /// <returns></returns>
        async Task GetUsers()
        {
            // The search text is cleared even when the busy check below drops the reload.
            SearchText = "";
            if(IsBusy)
                return;

            try
            {
                if (connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    await Shell.Current.DisplayAlert("Internet Issue!", "Check your internet and try again.", "Ok");
                    return;
                }
                IsBusy = true;
                var users = await userService.GetUsers();


                // The old contents are cleared only after the fetch succeeds, so a failed fetch
                // leaves the previous users in FullUsers.
                if (FullUsers.Count != 0)
                    FullUsers.Clear();

                if (SearchUsers.Count != 0)
                    SearchUsers.Clear();

                foreach (var user in users)
                    FullUsers.Add(user);
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Error!", $"Unable to get users: {ex.Message}", "Ok");
            }
            finally
            {
                // Always rebuilds the shown list from FullUsers by the current isActive and isAZ
                // toggles. On failure it shows the previous data.
                SearchUsers.Clear();
                foreach (var user in isAZ ? FullUsers.OrderBy(x => x.FirstName) : FullUsers.OrderByDescending(x => x.FirstName))
                {
                    if (user.IsActive == isActive)
                    {
                        SearchUsers.Add(user);
                    }
                }
                // IsRefreshing and FullRefresh are reset on every path so the refresh indicators
                // always stop.
                IsBusy = false;
                IsRefreshing = false;
                FullRefresh = false;
            }            
        }


        /// <summary>
        /// Allows users to be searchable by adding users that match SearchText
        /// </summary>
        /// <param name="SearchTexted"></param>
        void Search(object SearchTexted)
        {
            if (SearchTexted != null)
            {
                // Stores the text before filtering so UpdateUsers reads the new value; the search
                // is lost if a load is in progress.
                SearchText = (string)SearchTexted;
                UpdateUsers();
            }
        }

        /// <summary>
        /// User filter to toggle between active and inactive users
        /// </summary>
        void ActiveUsers()
        {
            if (IsBusy)
                return;


            // The flag is flipped before filtering, so the list shows the new state; a toggle made
            // while busy is ignored entirely.
            isActive = !isActive;
            UpdateUsers();
        }

        /// <summary>
        /// User filter to sort users AZ(Or ZA)
        /// </summary>
        void AZUsers()
        {
            if (IsBusy)
                return;

            isAZ = !isAZ;
            UpdateUsers();
        }
            
        /// <summary>
        /// Called within the search/sort/filter functions. Goes through FullUsers and adds users that match the search functions
        /// </summary>

        void UpdateUsers()
        {
            // The guard also stops filtering while GetUsers runs, because GetUsers holds IsBusy
            // during the fetch.
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                // The shown list is emptied first, so an exception below leaves it partly filled
                // or empty.
                SearchUsers.Clear();

                List<User> list;

                if (isAZ)
                {
                    // Sorts by first name with the default comparer; the sort happens on each call
                    // because FullUsers stays in fetch order.
                    list = FullUsers.OrderBy(x => x.FirstName).ToList();
                }
                else
                {
                    list = FullUsers.OrderByDescending(x => x.FirstName).ToList();
                }

                foreach (var user in list)
                {
                    // The match is case-insensitive through ToLower, and an empty SearchText
                    // matches every user. A null FirstName counts as empty.
                    if (user.IsActive == isActive && (user.FirstName ?? "").ToLower().Contains(SearchText.ToLower()))
                    {
                        SearchUsers.Add(user);
                    }
                }
            }
            catch
            {
                // Errors are swallowed with no alert; the finally block still clears IsBusy.
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }





        /// <summary>
        /// Goes to UserDetailedView, using UserDetailedViewModel, using the clickedUser as the passed in query
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        async Task GoToDetailsAsync(User user)
        {
            if (user == null)
                return;

            // The key nameof(User) must match the "User" QueryProperty on UserDetailedViewModel
            // for the user to be passed in.
            await Shell.Current.GoToAsync("UserDetailedView", true, new Dictionary<string, object>
            {
                [nameof(User)] = user
            });
        }


        /// <summary>
        /// Goes to Shell Page AddUserView, which is AddUserViewModel. 
        /// </summary>
        async void GoToAddUserAsync()
        {
            // Because this method is async void, the command cannot observe navigation exceptions.
            await Shell.Current.GoToAsync("AddUserView", true);
        }

    }
}
