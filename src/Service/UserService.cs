using EltaLix.Common;
using EltaLix.Configuration;
using EltaLix.Model;
using System.Net.Http.Json;

namespace EltaLix.Service
{
    public class UserService
    {
        HttpClient httpClient;
        /// <summary>
        /// Caches the last fetched users, which Validate searches.
        /// </summary>
        List<User> userList = new List<User>();

        public UserService()
        {
            httpClient = new HttpClient();
        }

        // Gets a list of users
        public async Task<List<User>> GetUsers()
        {
            string Url = Config.Url + "/Users";

            var response = await httpClient.GetAsync(Url);

            if (response.IsSuccessStatusCode)
            {
                userList = await response.Content.ReadFromJsonAsync<List<User>>();
            }
            return userList;
        }

        // Adds a new user
        public async Task<bool> AddUser(User newUser)
        {
            string Url = Config.Url + "/Users/AddUser";

            var response = await httpClient.PostAsync(Url, JsonContent.Create(newUser));

            if (response.IsSuccessStatusCode)
            {
               return true;
            }
            return false;
        }

        // Updates an existing user
        public async Task<bool> UpdateUser(User user)
        {
            string Url = Config.Url + "/Users/UpdateUser";

            var response = await httpClient.PutAsync(Url, JsonContent.Create(user));

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            return false;
        }

        // Validates log in for the api
        public async Task<(bool successful, User user)> Validate(string username, string password, int LoginCredentialsType)
        {
            // Refreshes userList, and if the fetch fails the previously cached list is searched.
            await GetUsers();

            // Finds all users with the same username as entered
            var users = userList.Where(i => i.UserName == username);
            

            // Checks to see if logging in using password and data is correct
            if (users.Any() && LoginCredentialsType == 1)
            {
                // Type 1 checks the password of the first matching user only, so a later user with
                // the same name is never tried.
                return (Hashing.ValidatePassword(password, users.First().Password), users.First());
            }
            else
            {
                // Checks to see if login is not using password and logging by name
                if (users.Any())
                {
                    // Types 2 and 3 accept any existing username without checking a password.
                    if (LoginCredentialsType == 2 || LoginCredentialsType == 3)
                    {
                        return (true, users.First());
                    }
                }
            }

            // An unknown username, or a type other than 1 to 3, fails with a null user.
            return (false, null);
        }
    }
}
