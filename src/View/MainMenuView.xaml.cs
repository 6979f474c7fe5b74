/*
 * Code-behind for the main menu page that, on each appearance, handles a code waiting in the
 * shared Config state, decrypts it and registers the store it describes in preferences and in
 * Config.Urls. It then clears that pending scan, sets the view model's edit and logout flags from
 * the login state, and reruns the view model's refresh and set-URL commands. A picker change
 * handler reruns the set-URL command too.
 */
using EltaLix.Configuration;
using EltaLix.ViewModel;
using System.Linq;
using EltaLix.Model;
using EltaLix.Common;

namespace EltaLix.View;
public partial class MainMenuView : ContentPage
{
    public MainMenuView(MainMenuViewModel viewModel)
	{
        InitializeComponent();
        BindingContext = viewModel;
    }

    protected override void OnAppearing()
    {
        if (Config.QRCodeScanned != null)
        {
            if (Config.QRCodeScanned.BarcodeFormat == BarcodeScanner.Mobile.BarcodeFormats.QRCode)
            {
                try
                {
                    var encryptor = new SimpleAES();
                    // The decrypted text is split on ';' as URL, name, lane. For example
                    // "u;Shop;3" gives URL "u", name "Shop" and lane 3. A missing field or a
                    // non-numeric lane throws, and the catch below reports it.
                    var decrypted = encryptor.Decrypt(Config.QRCodeScanned.DisplayValue);
                    if (decrypted.Contains(';') == true)
                    {
                        var newStore = new StoreUrl { StoreURL = decrypted.Split(';')[0], StoreName = decrypted.Split(';')[1].Split(';')[0] };
                        Config.CurrentLane = Convert.ToInt32(decrypted.Split(';')[2].Split(';')[0]);
                        var foundnull = false;
                        var i = 1;
                        // Duplicates are detected by URL only, so the same URL under another name
                        // is rejected.
                        if (Config.Urls.Any(p => p.StoreURL == newStore.StoreURL) == false)
                        {
                            // Probes slot numbers from 1 upward until a slot lacks either URLName
                            // or URL. With slots 1 and 2 filled, the store is saved as slot 3.
                            while (foundnull == false)
                            {
                                if (Preferences.Get("URLName" + i.ToString(), null) != null && Preferences.Get("URL" + i.ToString(), null) != null)
                                {
                                    i++;
                                }
                                else
                                {
                                    newStore.StoreIndex = i;
                                    foundnull = true;
                                }
                            }
                            Preferences.Set("URLName" + i.ToString(), newStore.StoreName);
                            Preferences.Set("URL" + i.ToString(), newStore.StoreURL);
                            // A URLIndex of 0 means no store is selected yet, so the new store
                            // becomes the current one. Refresh must run before the picker takes
                            // the first list item so the list is repopulated first.
                            if (Preferences.Get("URLIndex", 0) == 0)
                            {
                                Preferences.Set("URLIndex", i);
                                Config.Urls.Add(newStore);
                                Config.SelectedUrlIndex = 1;
                                var viewModel = (MainMenuViewModel)BindingContext;
                                viewModel.RefreshStoreCommand.Execute(null);
                                StorePicker.SelectedItem = viewModel.StoreList.First();
                                viewModel.SetStoreUrlCommand.Execute(null);
                            }
                            else
                                Config.Urls.Add(newStore);

                            Shell.Current.DisplayAlert("Success!", "Store " + newStore.StoreName + " has been added", "Confirm");
                        }
                        else
                        {
                            Shell.Current.DisplayAlert("Notice!", "Store " + newStore.StoreName + " already exist", "Ok");
                        }
                    }
                    else
                    {
                        Shell.Current.DisplayAlert("Error", "Unable to read QR Code, please try again", "Ok");
                    }
                }
                catch
                {
                    Shell.Current.DisplayAlert("Error", "Unable to read QR Code, please try again", "Ok");
                }
            }
            else
            {
                Shell.Current.DisplayAlert("Invalid", "Invalid code was scanned, make sure you are scanning a QR Code", "Ok");
            }
        }
        // Cleared on every appearance so the same scan is not handled again next time.
        Config.QRCodeScanned = null;
        var connectionviewModel = (MainMenuViewModel)BindingContext;
        // Editing stores is allowed only while logged out, and LogoutMessage is always the inverse
        // of CanEditStore.
        if(Config.IsLoggedIn == false)
        {
            connectionviewModel.CanEditStore = true;
            connectionviewModel.LogoutMessage = !connectionviewModel.CanEditStore;
        }
        else
        {
            connectionviewModel.CanEditStore = false;
            connectionviewModel.LogoutMessage = !connectionviewModel.CanEditStore;
        }
        connectionviewModel.RefreshStoreCommand.Execute(null);
        connectionviewModel.SetStoreUrlCommand.Execute(null);
        base.OnAppearing();
    }

    /// <summary>
    /// Runs when a bound property changes and reapplies the selected store URL. It returns early
    /// when there is no sender or no binding context.
    /// </summary>
    void UpdatedStore(object sender, PropertyChangingEventArgs e)
    {

        if (sender == null)
        {
            return;
        }
        if (BindingContext is null)
        {
            return;
        }
        var viewModel = (MainMenuViewModel)BindingContext;
        viewModel.SetStoreUrlCommand.Execute(null);
    }
}
