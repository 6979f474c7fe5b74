/*
 * Holds one user as exchanged with the server. UserService.Validate finds users by UserName and,
 * for password login, checks the entered password against Password with Hashing.ValidatePassword.
 */
namespace EltaLix.Model
{
    public class User
    {
        public int UserId { get; set; }
        public short StoreNum { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsActive { get; set; }
        public string Phone1 { get; set; }
        public string Email { get; set; }
        public int PermissionGroupId { get; set; }
        public string PermissionGroup { get; set; }
    }
}
