/*
 * Holds a permission group's view, edit and add flags. PermissionGroupService lists and updates
 * groups and stores the current user's group in Config.CurrentPermissions.
 */
namespace EltaLix.Model
{
    public class PermissionGroup
    {
        public int PermissionGroupId { get; set; }
        /// <summary>
        /// Short, matching the StoreNum type on Store, Item and User.
        /// </summary>
        public short StoreNum { get; set; }
        public string Desc { get; set; }
        public bool ViewItems { get; set; }
        public bool EditItems { get; set; }
        public bool AddItems { get; set; }
        public bool ViewDepartments { get; set; }
        public bool EditDepartments { get; set; }
        public bool AddDepartments { get; set; }
        public bool ViewUsers { get; set; }
        public bool EditUsers { get; set; }
        public bool AddUsers { get; set; }
        public bool ViewReports { get; set; }
        public bool ViewPermissionGroups { get; set; }
        public bool EditPermissionGroups { get; set; }
        public int NumOfUsers { get; set; }
    }
}
