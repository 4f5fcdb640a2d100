/*
 * Wraps Unity's PlayerPrefs so each key is stored under its encrypted Base64 form, and string and
 * int values are encrypted too when doValueEncryption is set. Encrypt uses Rijndael with a 128-bit
 * key, CBC mode and PKCS7 padding, with a fixed key and IV. A plain key therefore always maps to
 * the same stored key, which lets the getters, HasKey and DeleteKey find what the setters wrote.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

internal class ValPlayerPrefs
{
    /// <summary>
    /// Its UTF-8 bytes must number 16 to match the 128-bit KeySize set in Encrypt and Decrypt.
    /// </summary>
    static readonly byte[] KeyArray = Encoding.UTF8.GetBytes("PLACEHOLDER_KEY!");
    /// <summary>
    /// Must stay the same between writing and reading an entry. When set, ints and strings are
    /// stored as encrypted strings; when clear, they are stored as plain PlayerPrefs ints and
    /// strings.
    /// </summary>
    static bool doValueEncryption = false;

    static public void SetInt(string key, int value)
    {
        if (doValueEncryption)
        {
            // The int is stored as decimal text, which GetInt parses back with int.TryParse.
            string encryptedIntValue = value.ToString();
            PlayerPrefs.SetString(Encrypt(key), Encrypt(encryptedIntValue));
        }
        else
        {
            PlayerPrefs.SetInt(Encrypt(key), value);
        }
    }

    /// <summary>
    /// Floats keep PlayerPrefs' own float storage with only the key encrypted, whatever the flag
    /// says.
    /// </summary>
    static public void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(Encrypt(key), value);
    }

    static public void SetString(string key, string value)
    {
        if (doValueEncryption)
        {
            PlayerPrefs.SetString(Encrypt(key), Encrypt(value));
        }
        else
        {
            PlayerPrefs.SetString(Encrypt(key), value);
        }
    }

    static public int GetInt(string key)
    {
        return GetInt(key, 0);
    }

    static public float GetFloat(string key)
    {
        return GetFloat(key, 0F);
    }

    static public string GetString(string key)
    {
        return GetString(key, string.Empty);
    }

    static public int GetInt(string key, int defaultValue)
    {
        if (doValueEncryption)
        {
            // A missing key, empty stored text or text that does not parse all give defaultValue.
            if (HasKey(key))
            {
                var encryptedIntValue = PlayerPrefs.GetString(Encrypt(key), Encrypt(defaultValue.ToString()));
                if (!string.IsNullOrEmpty(encryptedIntValue))
                {
                    var decryptedIntValue = Decrypt(encryptedIntValue);
                    int intValue = 0;
                    var parseWorked = int.TryParse(decryptedIntValue, out intValue);
                    if (parseWorked)
                    {
                        return intValue;
                    }
                }
            }
            return defaultValue;
        }
        else
        {
            return PlayerPrefs.GetInt(Encrypt(key), defaultValue);
        }
    }

    static public float GetFloat(string key, float defaultValue)
    {
        return PlayerPrefs.GetFloat(Encrypt(key), defaultValue);
    }

    static public string GetString(string key, string defaultValue)
    {
        if (doValueEncryption)
        {
            // For a missing key, PlayerPrefs returns Encrypt(defaultValue), which decrypts back to
            // defaultValue.
            string encryptedString = PlayerPrefs.GetString(Encrypt(key), Encrypt(defaultValue));
            if (!string.IsNullOrEmpty(encryptedString))
            {
                return Decrypt(encryptedString);
            }
            return defaultValue;
        }
        else
        {
            return PlayerPrefs.GetString(Encrypt(key), defaultValue);
        }
    }

    static public bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(Encrypt(key));
    }

    static public void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(Encrypt(key));
    }

    static public void Save()
    {
        PlayerPrefs.Save();
    }

    static public void DeleteAll()
    {
        // Clears every PlayerPrefs entry, including ones not written through this class.
        PlayerPrefs.DeleteAll();
    }

    private static string Decrypt(string value)
    {
        var keyArrayBytes = Convert.FromBase64String(value);
        var rDel = new RijndaelManaged
        {
            KeySize = 128,
            Key = KeyArray,
            IV = new byte[16],
            Mode = CipherMode.CBC,
            Padding = PaddingMode.PKCS7
        };


        using (var cTransform = rDel.CreateDecryptor())
        {
            var resultArray = cTransform.TransformFinalBlock(keyArrayBytes, 0, keyArrayBytes.Length);
            return Encoding.UTF8.GetString(resultArray);
        }
    }

    private static string Encrypt(string value)
    {
        // PKCS7 pads to the next multiple of 16 bytes, so 10 input bytes give 16 bytes (24 Base64
        // characters) and 16 input bytes give 32 (44 characters).
        var keyArray = Encoding.UTF8.GetBytes(value);
        var rDel = new RijndaelManaged
        {
            KeySize = 128,
            Key = KeyArray,
            IV = new byte[16],
            Mode = CipherMode.CBC,
            Padding = PaddingMode.PKCS7
        };

        using (var cTransform = rDel.CreateEncryptor())
        {
            var resultArray = cTransform.TransformFinalBlock(keyArray, 0, keyArray.Length);
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }
    }
}
