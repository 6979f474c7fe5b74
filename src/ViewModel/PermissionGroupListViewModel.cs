/*
 * Loads permission groups from the injected service into a bindable collection and opens a details
 * page for a chosen group. The load first checks for internet access and shows an alert if there
 * is none. It is skipped while IsBusy is set. Whatever the outcome, it clears the busy and refresh
 * flags. Both actions are exposed as commands, and the constructor wires them to the private async
 * methods.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;
using EltaLix.Model;
using EltaLix.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace EltaLix.ViewModel
{
    public partial class PermissionGroupListViewModel : BaseViewModel
    {
        PermissionGroupService permissionGroupService;
        IConnectivity connectivity;
        public RelayCommand GetPermissionGroupsCommand { get; private set; }
        public RelayCommand<PermissionGroup> GoToDetailsCommand { get; private set; }
        public ObservableCollection<PermissionGroup> FullPermissionGroups { get; } = new();

        /// <summary>
        /// The generated IsRefresing and FullRefresh properties are reset to false after every load
        /// attempt.
        /// </summary>
        [ObservableProperty]
        bool isRefresing;

        [ObservableProperty]
        bool fullRefresh;

        public PermissionGroupListViewModel(PermissionGroupService permissionGroupService, IConnectivity connectivity)
        {
            GetPermissionGroupsCommand = new RelayCommand(async () => await GetPermissionGroups());
            GoToDetailsCommand = new RelayCommand<PermissionGroup>(async (PermissionGroup permission) => await GoToDetailsAsync(permission));


            Title = "Permission Group List";
            this.permissionGroupService = permissionGroupService;
            this.connectivity = connectivity;
        }
        private async Task GetPermissionGroups()
        {
            // A load already in progress keeps IsBusy true until its finally block, so overlapping
            // calls return here.
            if (IsBusy)
                return;


            try
            {
                // The finally block still runs on this early return, so the refresh flags are
                // cleared even without a network.
                if (connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    await Shell.Current.DisplayAlert("Internt Issue!", $"Check your Internet and try again.", "Ok");
                    return;
                }
                IsBusy = true;

                var pGroups = await permissionGroupService.GetPermissionGroups();

                // The list is cleared only after the service call succeeds, so a failed call
                // leaves the previous items in place.
                if (FullPermissionGroups.Count != 0)
                    FullPermissionGroups.Clear();

                foreach (var permission in pGroups)
                    FullPermissionGroups.Add(permission);

            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Error!", $"Unable to get permissiongs: {ex.Message}", "Ok");
            }
            finally
            {
                IsBusy = false;
                IsRefresing = false;
                FullRefresh = false;
            }
        }

        private async Task GoToDetailsAsync(PermissionGroup permissionGroup)

        {
            if (permissionGroup == null)
                return;

            // The group travels under the key "PermissionGroup"; the receiving page must read that
            // same key.
            await Shell.Current.GoToAsync($"PermissionGroupDetailedView", true, new Dictionary<string, object>
            {
                {"PermissionGroup", permissionGroup }
            });
        }

    }
}
