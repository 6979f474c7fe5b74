/*
 * Encrypts and decrypts strings and byte arrays with Rijndael, using one key and IV that every
 * instance shares through static arrays. Strings pass through UTF-8 and Base64 around Transform,
 * which streams the bytes through a CryptoStream.
 */
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace EltaLix.Common;

public class SimpleAES
{
    private static readonly byte[] key = new byte[32];
    private static readonly byte[] vector = new byte[16];

    private readonly ICryptoTransform encryptor;
    private readonly ICryptoTransform decryptor;
    private readonly UTF8Encoding encoder;

    public SimpleAES()
    {
        // The two transforms are created once per instance and reused on every call.
        RijndaelManaged rijndael = new();
        encryptor = rijndael.CreateEncryptor(key, vector);
        decryptor = rijndael.CreateDecryptor(key, vector);
        encoder = new UTF8Encoding();
    }

    public string Encrypt(string unencrypted)
    {
        return System.Convert.ToBase64String(Encrypt(encoder.GetBytes(unencrypted)));
    }

    public string Decrypt(string encrypted)
    {
        return encoder.GetString(Decrypt(System.Convert.FromBase64String(encrypted)));
    }

    public byte[] Encrypt(byte[] buffer)
    {
        return Transform(buffer, encryptor);
    }

    public byte[] Decrypt(byte[] buffer)
    {
        return Transform(buffer, decryptor);
    }

    protected byte[] Transform(byte[] buffer, ICryptoTransform transform)
    {
        MemoryStream stream = new();
        // Disposing the CryptoStream flushes the final padded block, so the memory stream is read
        // only after the using block ends.
        using (CryptoStream cs = new(stream, transform, CryptoStreamMode.Write))
        {
            cs.Write(buffer, 0, buffer.Length);
        }

        return stream.ToArray();
    }
}
