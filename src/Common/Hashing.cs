/*
 * Hashes passwords with BCrypt, generating a fresh salt at work factor 9 per call, and checks
 * passwords against stored hashes.
 */
namespace EltaLix.Common;

using BCrypt.Net;

public static class Hashing
{
    private static string GetRandomSalt()
    {
        return BCrypt.GenerateSalt(9);
    }

    public static string HashPassword(string password)
    {
        return BCrypt.HashPassword(password, GetRandomSalt());
    }

    public static bool ValidatePassword(string password, string correctHash)
    {
        return BCrypt.Verify(password, correctHash);
    }
}
