/*
 * Loads the selected store's details from Config.Url + "/Store". It yields null when no URL is
 * set, the request fails or anything throws.
 */
using EltaLix.Configuration;
using EltaLix.Model;
using System.Net.Http.Json;

namespace EltaLix.Service
{
    public class StoreService
    {
        HttpClient httpClient;
        Store store = new Store();

        public StoreService()
        {
            httpClient = new HttpClient();
        }

        // Gets store information of currrently selected store
        public async Task<Store?> GetStoreInfo()
        {
            try
            {
                // An empty Config.Url shows an alert on the current Shell and returns before any
                // request is made.
                if (Config.Url == "")
                {
                    await Shell.Current.DisplayAlert("Error", "No store is currently selected", "Ok");
                    return null;
                } 

                string Url = Config.Url + "/Store";

                var response = await httpClient.GetAsync(Url);

                if (response.IsSuccessStatusCode)
                {
                    store = await response.Content.ReadFromJsonAsync<Store>();
                }
                else
                    store = null;
            }
            catch
            {
                // Any exception, including from the alert or from deserialization, ends here and
                // yields null.
                store = null;
            }

            return store;
        }
    }
}
