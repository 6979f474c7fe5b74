/*
 * Fetches and updates permission groups on the server under Config.Url. It loads the logged-in
 * user's group into Config.CurrentPermissions, which getPermission sets as shared state instead of
 * returning it.
 */
using EltaLix.Configuration;
using EltaLix.Model;
using System.Net.Http.Json;

namespace EltaLix.Service
{
    public class PermissionGroupService
    {
        HttpClient httpClient;
        /// <summary>
        /// Holds the last successful list. A failed GetPermissionGroups returns it unchanged, and
        /// it is empty before any success.
        /// </summary>
        List<PermissionGroup> permissionGroupList = new List<PermissionGroup>();

        public PermissionGroupService()
        {
            httpClient = new HttpClient();
        }

        // Gets a list of permission groups
        public async Task<List<PermissionGroup>> GetPermissionGroups()
        {
            string Url = Config.Url + "/PermissionGroups";

            var response = await httpClient.GetAsync(Url);

            if (response.IsSuccessStatusCode)
            {
                permissionGroupList = await response.Content.ReadFromJsonAsync<List<PermissionGroup>>();
            }
            return permissionGroupList;
        }

        // Updates an existing permission group
        public async Task<bool> UpdatePermissionGroup(PermissionGroup permissionGroup)
        {
            string Url = Config.Url + "/PermissionGroups/UpdatePermissionGroup";

            var response = await httpClient.PutAsync(Url, JsonContent.Create(permissionGroup));

            // Passes the status straight through, giving true for any 2xx response.
            return response.IsSuccessStatusCode;
        }

        // Gets the users permission group based on userId
        public async Task getPermission(User user)
        {
            // Looks up by UserId, not PermissionGroupId. A failed request leaves
            // Config.CurrentPermissions as it was.
            string Url = Config.Url + $"/PermissionGroups/{user.UserId}";

            var response = await httpClient.GetAsync(Url);

            if (response.IsSuccessStatusCode)
            {
                Config.CurrentPermissions = await response.Content.ReadFromJsonAsync<PermissionGroup>();
            }
        }
    }
}
