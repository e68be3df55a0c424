// Stand-in for the ZPlayerPrefs encrypted-prefs add-on: ints kept in UnityEngine.PlayerPrefs with
// both key and value encrypted under a key derived from a password and a salt, so that what was set
// under one password is not found under another.

using System.Security.Cryptography;
using UnityEngine;

namespace ZP
{
    // Only so that `using ZP;` compiles in the scripts: a namespace with no type does not exist
    // outside its assembly.
    internal static class NamespaceMarker
    {
    }
}

public static class ZPlayerPrefs
{
    private const int Iterations = 10000;

    private static readonly object gate = new object();
    private static readonly System.Collections.Generic.Dictionary<string, byte[]> derivedKeys = new System.Collections.Generic.Dictionary<string, byte[]>();

    // 32 bytes of AES key followed by 32 bytes of HMAC key; null until the first use.
    private static byte[] keys;

    // Derives the keys from password and salt (PBKDF2, SHA-256). Before any call, the
    // empty password and salt are used.
    public static void Initialize(string password, string salt)
    {
        password ??= "";
        salt ??= "";
        lock (gate)
        {
            string cacheKey = password.Length + ":" + password + salt;
            if (!derivedKeys.TryGetValue(cacheKey, out byte[] derived))
            {
                derived = Rfc2898DeriveBytes.Pbkdf2(
                    System.Text.Encoding.UTF8.GetBytes(password),
                    System.Text.Encoding.UTF8.GetBytes(salt),
                    Iterations,
                    HashAlgorithmName.SHA256,
                    64);
                derivedKeys[cacheKey] = derived;
            }
            keys = derived;
        }
    }

    private static byte[] Keys()
    {
        if (keys == null)
        {
            Initialize("", "");
        }
        return keys;
    }

    private static byte[] AesKey()
    {
        return Keys()[..32];
    }

    // The stored key name: deterministic for a given password, salt and key.
    private static string StoredKey(string key)
    {
        byte[] mac = HMACSHA256.HashData(Keys()[32..], System.Text.Encoding.UTF8.GetBytes(key));
        return "ZP_" + System.Convert.ToBase64String(mac);
    }

    // AES-CBC with a random IV; stored as base64 of IV followed by the cipher text.
    private static string Encrypt(string plain)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = AesKey();
            byte[] iv = RandomNumberGenerator.GetBytes(16);
            byte[] cipher = aes.EncryptCbc(System.Text.Encoding.UTF8.GetBytes(plain), iv);
            byte[] stored = new byte[iv.Length + cipher.Length];
            iv.CopyTo(stored, 0);
            cipher.CopyTo(stored, iv.Length);
            return System.Convert.ToBase64String(stored);
        }
    }

    // Null when the stored text cannot be decrypted with the current key.
    private static string Decrypt(string stored)
    {
        try
        {
            byte[] bytes = System.Convert.FromBase64String(stored);
            if (bytes.Length < 32)
            {
                return null;
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = AesKey();
                byte[] plain = aes.DecryptCbc(bytes[16..], bytes[..16]);
                return System.Text.Encoding.UTF8.GetString(plain);
            }
        }
        catch (System.Exception e) when (e is System.FormatException || e is CryptographicException)
        {
            return null;
        }
    }

    public static int GetInt(string key)
    {
        return GetInt(key, 0);
    }

    public static int GetInt(string key, int defaultValue)
    {
        lock (gate)
        {
            string name = StoredKey(key);
            if (!PlayerPrefs.HasKey(name))
            {
                return defaultValue;
            }
            string plain = Decrypt(PlayerPrefs.GetString(name));
            if (plain != null && int.TryParse(plain, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int value))
            {
                return value;
            }
            return defaultValue;
        }
    }

    public static void SetInt(string key, int value)
    {
        lock (gate)
        {
            PlayerPrefs.SetString(StoredKey(key), Encrypt(value.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
