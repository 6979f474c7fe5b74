/*
 * Backs a form for creating one item: the constructor wires three commands and starts with a blank
 * Item, GetDepartments fills the department list, and ScanItem opens the barcode scanner. AddItem
 * copies the chosen department onto NewItem and checks network access and required fields. It then
 * asks ItemService whether the ItemNum already exists, and only if it does not does it ask the
 * service to add the item. IsBusy keeps adds from overlapping, and a successful add swaps in a
 * fresh Item so the form starts empty again.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EltaLix.Service;
using EltaLix.Model;
using System.Collections.Generic;
using BarcodeScanner.Mobile;
using Microsoft.Maui.Networking;
using System.Net.Sockets;
using System.Diagnostics.CodeAnalysis;

namespace EltaLix.ViewModel
{
    public partial class AddItemViewModel : BaseViewModel
    {
        private readonly ItemService itemService;
        private readonly IConnectivity connectivity;

        [ObservableProperty]
        Item? newItem;

        [ObservableProperty]
        List<Department> deps = new List<Department>();

        [ObservableProperty]
        Department? selectedDepartment;

        public AddItemViewModel(ItemService itemService, IConnectivity connectivity)
        {
            AddItemCommand = new RelayCommand(async () => await AddItem());
            GetDepartmentsCommand = new RelayCommand(async () => await GetDepartments());
            ScanItemCommand = new RelayCommand(async () => await ScanItem());
            this.itemService = itemService;
            this.connectivity = connectivity;
            this.NewItem = new Item();
        }

        public RelayCommand AddItemCommand { get; private set; }
        public RelayCommand GetDepartmentsCommand { get; private set; }
        public RelayCommand ScanItemCommand { get; private set; }

        async Task AddItem()
        {
            // With no department chosen the command ends silently, before the busy and network
            // checks, so no alert is shown.
            if (SelectedDepartment is null)
                return;

            this.NewItem.Department = SelectedDepartment.Desc;
            this.NewItem.DepartmentId = SelectedDepartment.DepartmentId;

            if (IsBusy)
                return;

            // Stays false on every early return and on an exception, so the finally block shows
            // the success alert only after itemService.AddItem reports true.
            bool result = false;

            try
            {
                // The returns inside this try still run the finally block, which clears IsBusy
                // even on paths where it was never set.
                if (connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    await Shell.Current.DisplayAlert("Internet Issue!", $"Check your Internet Connection and Try Again.", "Ok");
                    return;
                }

                this.IsBusy = true;


                // RequiredFields refuses a null or empty ItemNum.
                if (RequiredFields() == false)
                {
                    await Shell.Current.DisplayAlert("Failed", $"Unable to add item, missing Department and ItemNum/Barcode", "Ok");
                    return;
                }

                bool Exist = await DoesItemExist();
                if (Exist)
                {
                    await Shell.Current.DisplayAlert("Failed", $"Unable to add item, Item already exists", "Ok");
                    return;
                }

                result = await itemService.AddItem(NewItem);

            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Error!", $"Unable to add Item: {ex.Message}", "Ok");
            }
            finally
            {
                this.IsBusy = false;

                if (result == true)
                {
                    await Shell.Current.DisplayAlert("Success", $"New item {NewItem.Desc} added", "Ok");
                    // A fresh Item clears the bound fields; SelectedDepartment is left as it was,
                    // so the next add applies it again.
                    this.NewItem = new Item();
                }
            }
        }

        private async Task<bool> DoesItemExist()
        {
            return await itemService.DoesItemExist(NewItem.ItemNum);
        }

        public bool RequiredFields()
        {
            if (!string.IsNullOrEmpty(NewItem.ItemNum) && NewItem.DepartmentId != null)
                return true;
            else
                return false;
        }

        async Task GetDepartments()
        {
            // Each call creates its own DepartmentService and replaces the whole list, which
            // raises change notification through the generated Deps property.
            Deps = await new DepartmentService().GetDepartments();
        }

        async Task ScanItem()
        {
            // Navigation happens only when camera permission is granted; the parameters give the
            // scanner this view's name under Nav and the barcode mode.
            bool hasCamPermission = await Methods.AskForRequiredPermission();
            if (hasCamPermission == true)
                await Shell.Current.GoToAsync(nameof(View.ScannerView), true, new Dictionary<string, object>
                {
                    { "Nav", nameof(View.AddItemView) },
                    { "ScanningType", ScanningTypes.DetectBarCodes }
                });
            else
                await Shell.Current.DisplayAlert("Alert!", "You have to provide camera permission", "Confirm");
        }
    }
}
