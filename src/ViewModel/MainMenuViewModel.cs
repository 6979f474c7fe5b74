/*
 * Manages the saved store URLs and the chosen store, each held in Config and in Preferences under
 * numbered keys. A store n is saved as the pair "URLName"+n and "URL"+n, and "URLIndex" remembers
 * which one is chosen; index 0 means none is chosen. GetStores rebuilds the bound StoreList from
 * Config.Urls, and SetCurrentStore makes the picked entry the active Config.Url. RemoveStore and
 * RemoveAllUrls delete from Config, Preferences and the list together. ScanQR opens the scanner
 * page, or on a virtual device writes a fixed result into Config.QRCodeScanned.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EltaLix.Configuration;
using EltaLix.Model;
using EltaLix.Service;
using System.Text.Json;
using BarcodeScanner.Mobile;


namespace EltaLix.ViewModel
{
    public partial class MainMenuViewModel : BaseViewModel
    {
        StoreService storeService;
        UserService userService;
        IConnectivity connectivity;

        [ObservableProperty]
        bool isRefresing;

        [ObservableProperty]
        string username = "";

        [ObservableProperty]
        string password = "";

        /// <summary>
        /// Assigning a new list raises the change notification. Removing an item in place, as
        /// RemoveStore does, does not.
        /// </summary>
        [ObservableProperty]
        List<StoreUrl> storeList = new List<StoreUrl> {};

        /// <summary>
        /// The placeholder has StoreIndex 0, so SetCurrentStore ignores it and RemoveStore rejects
        /// it by its name.
        /// </summary>
        [ObservableProperty]
        StoreUrl selectedStore = new StoreUrl{ StoreName="Select a Store"};

        [ObservableProperty]
        bool canEditStore;

        [ObservableProperty]
        bool logoutMessage = true ;

        [ObservableProperty]
        string bottomText = "Select a store | " + Config.PercentMobileVersion;

        public MainMenuViewModel(StoreService storeService, UserService userService, IConnectivity connectivity)
        {
            ScanQRCodeCommand = new RelayCommand(async () => await ScanQR());
            RemoveAllUrlsCommand = new RelayCommand(() => RemoveAllUrls());
            RefreshStoreCommand = new RelayCommand(() => GetStores());
            SetStoreUrlCommand = new RelayCommand(() => SetCurrentStore());
            GoToLogoutScreenCommand = new RelayCommand(() => GoToLogoutScreen());
            RemoveStoreCommand = new RelayCommand(async () => await RemoveStore());
            Title = "Main Menu";
            this.storeService = storeService;
            this.userService = userService;
            this.connectivity = connectivity;
        }

        public RelayCommand ScanQRCodeCommand { get; private set; }
        public RelayCommand RemoveAllUrlsCommand { get; private set; }
        public RelayCommand RefreshStoreCommand { get; private set; }
        public RelayCommand SetStoreUrlCommand { get; private set; }
        public RelayCommand GoToLogoutScreenCommand { get; private set; }
        public RelayCommand RemoveStoreCommand { get; private set; }

        private async Task ScanQR()
        {
            if(DeviceInfo.Current.DeviceType != DeviceType.Virtual)
            {
                // The scanner page opens only if this returns true; otherwise an alert asks for
                // camera permission.
                var permissionGranted = await Methods.AskForRequiredPermission();
                // Passes MainMenuView as Nav and QR-code detection as the scanning type.
                if(permissionGranted)
                    await Shell.Current.GoToAsync("ScannerView", true, new Dictionary<string, object>() { { "Nav", "MainMenuView" }, { "ScanningType", ScanningTypes.DetectQrCodes } });
                else
                    await Shell.Current.DisplayAlert("Alert!", "You have to provide camera permission", "Confirm");
            }
            else
            {
                // No scanner page opens; the fixed value goes straight into Config.QRCodeScanned.
                Config.QRCodeScanned = new BarcodeResult { DisplayValue = "iAnZw9K/V0R1XHJY1wlM1l0LfLfZ+TQEMubKSms//mYuI2ATQ9qVCcosd9CMRrARdkV7xKVBIEujueKAJGdFXg==", BarcodeFormat = BarcodeFormats.QRCode };
            }
        }

        private void GetStores()
        {
            // With no saved URLs, the list shows only the placeholder entry so the picker is never
            // empty.
            if (Config.Urls.Count != 0)
            {
                List<StoreUrl> list = new List<StoreUrl> { };
                foreach (var storeUrl in Config.Urls)
                {
                    list.Add(storeUrl);
                }
                StoreList = list;
                // The selection is rebuilt from the Preferences keys for the saved index, so it is
                // a new object and not one of the StoreList items.
                if (Config.SelectedUrlIndex != 0)
                    SelectedStore = new StoreUrl
                    {
                        StoreName = Preferences.Get("URLName" + Config.SelectedUrlIndex.ToString(), ""),
                        StoreURL = Preferences.Get("URL" + Config.SelectedUrlIndex.ToString(), ""),
                        StoreIndex = Config.SelectedUrlIndex
                    };
            }
            else
            {
                SelectedStore = new StoreUrl { StoreName = "Select a Store" };
                StoreList = new List<StoreUrl> { SelectedStore };
            }
        }

        private void RemoveAllUrls()
        {
            if (Config.Urls.Count != 0)
            {
                Config.Urls = new List<StoreUrl> { };
            }
            if (StoreList.Count != 0)
            {
                StoreList = new List<StoreUrl> { };
            }

            bool isDone = false;
            int index = 1;

            // Walks indexes 1, 2, 3 and so on while both keys exist, and stops at the first gap.
            // With pairs 1, 2 and 4 saved, it removes 1 and 2 and stops at 3.
            while (!isDone)
            {
                if (Preferences.Get("URLName" + index.ToString(), null) != null && Preferences.Get("URL" + index.ToString(), null) != null)
                {
                    Preferences.Remove("URLName" + index.ToString());
                    Preferences.Remove("URL" + index.ToString());
                    // "URLIndex" is removed only when at least one pair exists.
                    Preferences.Remove("URLIndex");
                    index++;
                }
                else
                    isDone = true;
            }

            Config.Url = "";
            Config.SelectedUrlIndex = 0;
        }

        private void SetCurrentStore()
        {
            // Applies only to a real store whose URL differs from the active one. Reselecting the
            // active store still refreshes BottomText below.
            if (SelectedStore != null && SelectedStore.StoreIndex != 0 && SelectedStore.StoreURL != Config.Url)
            {
                Config.Url = SelectedStore.StoreURL;
                Config.SelectedUrlIndex = SelectedStore.StoreIndex;
                Preferences.Set("URLIndex", SelectedStore.StoreIndex);
            }
            // The store name comes from Config.Urls, matched by the saved index.
            if (Config.SelectedUrlIndex != 0 && Config.Urls.Count != 0)
                BottomText = Config.Urls.Where(u => u.StoreIndex == Config.SelectedUrlIndex).First().StoreName + " | " + Config.PercentMobileVersion;
        }

        private void GoToLogoutScreen()
        {
            // Switches the shell to the login/logout flyout item held in Config.
            Shell.Current.CurrentItem = Config.LogInOutFlyOutPageItem;
        }

        private async Task RemoveStore()
        {
            // Nothing is deleted for the placeholder, a null selection, or while someone is signed
            // in.
            if (SelectedStore == null || SelectedStore.StoreName == "Select a Store" || Config.IsLoggedIn) { return; }
            // DisplayAlert returns true when Confirm is chosen.
            if (await Shell.Current.DisplayAlert("Delete", "Delete " + SelectedStore.StoreName +"?", "Confirm", "Cancel"))
            {
                Config.Urls.RemoveAll(u => u.StoreIndex == SelectedStore.StoreIndex);
                // The active URL and saved choice are cleared even when the deleted store was not
                // the active one.
                Config.Url = "";
                Config.SelectedUrlIndex = 0;
                Preferences.Remove("URLIndex");
                Preferences.Remove("URLName" + SelectedStore.StoreIndex.ToString());
                Preferences.Remove("URL" + SelectedStore.StoreIndex.ToString());
                StoreList.Remove(SelectedStore);
                SelectedStore = null;
            }
            // Runs whether the user confirmed or cancelled, rebuilding the list. After a deletion
            // SelectedUrlIndex is 0, so SelectedStore stays null unless no URLs remain.
            GetStores();
        }
    }
}
