/*
 * Lists items from ItemService in an ObservableCollection that the view binds to, filtered by
 * search text and by two on/off flags sent to the service as AZOrder and ActiveItem. Every reload
 * goes through GetItems, which checks network access, fetches the matching items and refills the
 * same collection. The other commands open the detail view for a tapped item, the add form or the
 * barcode scanner. Each of these holds IsBusy across a half-second delay and the navigation, so
 * repeated taps are ignored.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Networking;
using EltaLix.Configuration;
using EltaLix.Model;
using EltaLix.Service;
using EltaLix.View;
using System.Collections.ObjectModel;
using BarcodeScanner.Mobile;
using System.Diagnostics.CodeAnalysis;

namespace EltaLix.ViewModel
{
    public partial class ItemListViewModel : BaseViewModel
    {
        ItemService itemService;
        IConnectivity connectivity;
        /// <summary>
        /// The same collection instance is cleared and refilled on each load, so bindings to it
        /// stay attached.
        /// </summary>
        public ObservableCollection<Item> Items { get; } = new();

        /// <summary>
        /// Both flags start true and are flipped by ActiveItems and AZItems; they persist across
        /// reloads and are sent with every GetItems call.
        /// </summary>
        bool isActive {
            get; set;
        } = true;
        bool isAZ { 
            get; set;
        } = true;

        [ObservableProperty]
        string searchText = "";

        [ObservableProperty]
        bool isRefresing;

        public ItemListViewModel(ItemService itemService, IConnectivity connectivity) { 
            ActiveItemsCommand = new RelayCommand(() => ActiveItems());
            AZItemsCommand = new RelayCommand(() => AZItems());
            GetItemsCommand = new RelayCommand(async () => await GetItems(false));
            SearchItemsCommand = new Command<object>(Search);
            AddItemCommand = new RelayCommand(() => AddItem());
            GoToDetailsCommand = new RelayCommand<Item>(async (item) => await GoToDetailsAsync(item));
            ScanItemCommand = new RelayCommand(async () => await ScanItem());
            ClearTextCommand = new RelayCommand(ClearText);
            this.Title = "Item List";
            this.itemService = itemService;
            this.connectivity = connectivity;
        }


        public RelayCommand ActiveItemsCommand { get; private set; }
        public RelayCommand AZItemsCommand { get; private set; }
        public Command SearchItemsCommand { get; private set; }
        public RelayCommand GetItemsCommand { get; private set; }
        public RelayCommand AddItemCommand { get; private set; }
        public RelayCommand<Item> GoToDetailsCommand {  get; private set; }
        public RelayCommand InternalRefresh { get; private set; }
        public RelayCommand ScanItemCommand { get; private set; }
        public RelayCommand ClearTextCommand { get; private set; }

        private async Task GetItems(bool Search)
        {
            if (IsBusy)
                return;

            // A plain refresh (Search false) drops the search text so every item matching the
            // flags comes back; searches and toggles keep the text.
            if(Search == false)
                SearchText = "";

            try
            {
                if (connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    await Shell.Current.DisplayAlert("Internet Issue!", $"Check your Internet and try again.", "Ok");
                    return;
                }

                IsBusy = true;
                List<Item> items = await itemService.GetItems(searchedItem: SearchText, AZOrder: isAZ, ActiveItem: isActive);

                if(Items.Count != 0)
                    Items.Clear();

                foreach (var item in items)
                {
                    Items.Add(item);
                }
            }
            catch (Exception ex) { 
                await Shell.Current.DisplayAlert("Error!", $"Unable to get items: {ex.Message}", "Ok");
            }
            finally
            {
                IsBusy = false;
                // Cleared in finally so the refresh indicator stops on success, failure or the
                // no-internet return.
                IsRefresing = false;
            }
        }

        async Task GoToDetailsAsync(Item item)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            // The delay runs with IsBusy set, so other commands that check it return during that
            // half second.
            await Task.Delay(500);

            if (item == null)
            {
                IsBusy = false;
                return;
            }

            // The "Item" key matches the QueryProperty on the detail view model, which receives
            // this item.
            await Shell.Current.GoToAsync(nameof(View.ItemDetailedView), true, new Dictionary<string, object>
            {
                {"Item", item }
            });

            IsBusy = false;
        }

        private async void Search(object searchText)
        {
            // The command parameter is only tested for null; its value is not used.
            if(searchText != null)
            {
                // GetItems searches with the text already bound to the SearchText property.
                await GetItems(true);
            }
        }

        private async void ActiveItems()
        {
            if (IsBusy)
                return;
            // E.g. the first tap turns isActive from true to false and reloads with the current
            // search text.
            isActive = !isActive;
            await GetItems(true);
        }

        private async void AZItems()
        {
            if (IsBusy)
                return;
            isAZ = !isAZ;
            await GetItems(true);
        }

        private async void AddItem()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            await Task.Delay(500);

            await Shell.Current.GoToAsync(nameof(View.AddItemView), true);

            IsBusy = false;
        }

        async Task ScanItem()
        {
            if (IsBusy == true)
                return;

            IsBusy = true;
            await Task.Delay(500);

            bool hasCamPermission = await Methods.AskForRequiredPermission();
            // The scanner gets this list view's name under Nav and the barcode mode, as the add
            // form does with its own name.
            if (hasCamPermission)
                await Shell.Current.GoToAsync(nameof(View.ScannerView), true, new Dictionary<string, object>
                {
                    { "Nav", nameof(View.ItemListView) },
                    { "ScanningType", ScanningTypes.DetectBarCodes }
                });
            else
                await Shell.Current.DisplayAlert("Alert!", "You have to provide camera permission", "Confirm");

            IsBusy = false;
        }

        async void ClearText()
        {
            // There is no busy check here: if a load is running, GetItems returns at once and the
            // text is cleared without a reload.
            SearchText = "";
            await GetItems(true);
        }
    }
}
