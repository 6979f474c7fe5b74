/*
 * Sends department requests to the server under Config.Url and turns the responses into results,
 * with each instance owning its HttpClient. Reads deserialize a JSON list. Add and update calls
 * post or put the department as JSON and report only whether the status code signals success.
 */
using EltaLix.Configuration;
using EltaLix.Model;
using System.Net.Http.Headers;
using System.Net.Http.Json;

namespace EltaLix.Service
{
    public class DepartmentService
    {
        HttpClient httpClient;
        /// <summary>
        /// Cache of the last successful list. It starts empty, and a failed GetDepartments returns
        /// whatever it held before.
        /// </summary>
        List<Department> departmentList = new List<Department>();

        public DepartmentService()
        {
            httpClient = new HttpClient();
        }

        // Gets the list of departments
        public async Task<List<Department>> GetDepartments()
        {
            string Url = Config.Url + "/Departments";

            var response = await httpClient.GetAsync(Url);

            if (response.IsSuccessStatusCode)
            {
                departmentList = await response.Content.ReadFromJsonAsync<List<Department>>();
            }
            return departmentList;
        }

        // Adds a new department
        public async Task<bool> AddDepartment(Department newDepartment)
        {
            string Url = Config.Url + "/Departments/AddDepartment";

            var response = await httpClient.PostAsync(Url, JsonContent.Create(newDepartment));

            if (response.IsSuccessStatusCode)
            {
                // The response body is not read; any 2xx status counts as success.
                return true;
            }
            return false;
        }

        // Updates an existing department
        public async Task<bool> UpdateDepartment(Department department)
        {
            string Url = Config.Url + "/Departments/UpdateDepartment";

            var response = await httpClient.PutAsync(Url, JsonContent.Create(department));

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            return false;
        }

        // Updates all the items in an existing departmnet
        public async Task<bool> UpdateAllItemsInDepartment(Department department)
        {
            // The id goes in the path and the full department, Default flags included, is the
            // body.
            string Url = Config.Url + "/Departments/UpdateItems/" + department.DepartmentId;

            var response = await httpClient.PutAsync(Url, JsonContent.Create(department));

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            return false;
        }
    }
}
