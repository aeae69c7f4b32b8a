using UnityEngine;

/// <summary>
/// The game's saved values (currencies, unlocks, progress). Keys are the plain PlayerPrefs keys, so
/// ZPlayerPrefs.Save and DeleteKey act on the same entries.
/// </summary>
public static class SecurePlayerPrefs
{
    public static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static string GetString(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }
}
