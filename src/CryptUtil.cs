using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES (CBC, PKCS7 padding) for the saved user data, and MD5 names for the saved keys.
/// The key bytes are the SHA-256 of the key string (UTF-8), cut to keySize bits; the IV is the
/// MD5 of the key string. The same key string and size therefore always decrypt what they
/// encrypted.
/// </summary>
public static class CryptUtil
{
    /// <summary>
    /// MD5 of the UTF-8 string as 32 lower-case hex digits.
    /// </summary>
    public static string GetMD5HashString(string value)
    {
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(value));
        return Convert.ToHexString(hash).ToLowerInvariant();
    }

    public static byte[] AesEncrypt(byte[] data, string key, int keySize)
    {
        using (Aes aes = CreateAes(key, keySize))
        {
            return aes.EncryptCbc(data, aes.IV, PaddingMode.PKCS7);
        }
    }

    /// <summary>
    /// Throws CryptographicException when the bytes were not encrypted with this key.
    /// </summary>
    public static byte[] AesDecrypt(byte[] data, string key, int keySize)
    {
        using (Aes aes = CreateAes(key, keySize))
        {
            return aes.DecryptCbc(data, aes.IV, PaddingMode.PKCS7);
        }
    }

    public static string AesEncryptBase64(string text, string key)
    {
        return Convert.ToBase64String(AesEncrypt(Encoding.UTF8.GetBytes(text), key, 256));
    }

    public static string AesDecryptBase64(string base64, string key)
    {
        return Encoding.UTF8.GetString(AesDecrypt(Convert.FromBase64String(base64), key, 256));
    }

    static Aes CreateAes(string key, int keySize)
    {
        byte[] keyString = Encoding.UTF8.GetBytes(key);
        byte[] keyBytes = new byte[keySize / 8];
        Array.Copy(SHA256.HashData(keyString), keyBytes, keyBytes.Length);

        Aes aes = Aes.Create();
        aes.Key = keyBytes;
        aes.IV = MD5.HashData(keyString);
        return aes;
    }
}
