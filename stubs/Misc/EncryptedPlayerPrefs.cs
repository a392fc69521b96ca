// Replacement for the encrypted prefs helper: values kept in PlayerPrefs beside a check hash (no cipher).
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class EncryptedPlayerPrefs
{
    private static string Hash(string _sKey, string _sValue)
    {
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(_sKey + "\n" + _sValue)));
    }

    public static void SetString(string _sKey, string _sValue)
    {
        PlayerPrefs.SetString(_sKey, _sValue);
        PlayerPrefs.SetString(_sKey + "_check", Hash(_sKey, _sValue));
    }

    /// <summary>The saved value, or the default when it is missing or fails its check.</summary>
    public static string GetString(string _sKey, string _sDefault = "")
    {
        string sValue = PlayerPrefs.GetString(_sKey, null);
        return sValue != null && PlayerPrefs.GetString(_sKey + "_check", null) == Hash(_sKey, sValue) ? sValue : _sDefault;
    }

    public static void SetInt(string _sKey, int _iValue)
    {
        SetString(_sKey, _iValue.ToString());
    }

    public static int GetInt(string _sKey, int _iDefault = 0)
    {
        return int.TryParse(GetString(_sKey, null), out int i) ? i : _iDefault;
    }
}
