/*
 * Builds item requests against Config.Url and sends them with an HttpClient owned by each
 * instance. GetItems turns its three options into path segments. The other calls check a number,
 * send an item as JSON, or encode a received stock count entirely in the path. Outcomes reduce to
 * the success status; failed reads fall back to an empty list or, for the existence check, to
 * true.
 */
using EltaLix.Configuration;
using EltaLix.Model;
using System.Globalization;
using System.Net.Http.Json;

namespace EltaLix.Service
{
    public class ItemService
    {
        HttpClient httpClient;

        public ItemService()
        {
            httpClient = new HttpClient();
        }

        // Gets a list of items with possible options
        public async Task<List<Item>> GetItems(string searchedItem, bool AZOrder, bool ActiveItem)
        {
            // A new list is made per call, so a failed request returns an empty list rather than
            // an earlier result.
            List<Item> itemList = new List<Item>();

            string Url = Config.Url + "/Items";

            if (ActiveItem)
            {
                Url += "/Active";
            }
            else
            {
                Url += "/Inactive";
            }

            if (AZOrder)
            {
                Url += "/AZ";
            }
            else
            {
                Url += "/ZA";
            }

            // An empty search adds no segment. For example, "cola" with A to Z order and inactive
            // items builds Config.Url + "/Items/Inactive/AZ/SearchItem/cola".
            if (searchedItem != "")
            {
                // Escaping keeps spaces and slashes inside one segment, so "red cup" becomes
                // "red%20cup".
                Url += "/SearchItem/" + Uri.EscapeDataString(searchedItem);
            }

            var response = await httpClient.GetAsync(Url);

            if (response.IsSuccessStatusCode)
            {
                itemList = await response.Content.ReadFromJsonAsync<List<Item>>();
            }
            return itemList;
        }

        // Checks to see if an entered item number is already being used
        public async Task<bool> DoesItemExist(string ItemNum)
        {
            string Url = Config.Url + "/Items/DoesItemExist/" + ItemNum;

            var response = await httpClient.GetAsync(Url);

            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadFromJsonAsync<bool>();
            }
            // A non-success status yields true, the same answer as for a number already in use.
            return true;
        }

        // Adds an item the the database
        public async Task<bool> AddItem(Item newItem)
        {
            string Url = Config.Url + "/Items/AddItem";

            var response = await httpClient.PostAsync(Url, JsonContent.Create(newItem));

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            return false;
        }

        // Updates an existing item
        public async Task<bool> UpdateItem(Item item)
        {
            string Url = Config.Url + "/Items/UpdateItem";

            var response = await httpClient.PutAsync(Url, JsonContent.Create(item));

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            return false;
        }

        // Adds more quantity to an existing item
        public async Task<bool> ReceiveMore(string ItemNum, int StoreNum, int LaneNum, int Userid, decimal QtyReceived, decimal StartingQty)
        {
            // Invariant culture writes decimals with a point, so 2.5 becomes "2.5" whatever the
            // device culture.
            string Url = Config.Url + $"/Items/ReceiveMore/{ItemNum}/{StoreNum}/{LaneNum}/{Userid}/{QtyReceived.ToString(CultureInfo.InvariantCulture)}/{StartingQty.ToString(CultureInfo.InvariantCulture)}";

            // No body is sent; every value travels in the path.
            var response = await httpClient.PostAsync(Url, null);

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            return false;
        }
    }
}
