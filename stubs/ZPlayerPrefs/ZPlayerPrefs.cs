// Small working replacement of the ZPlayerPrefs asset (encrypted prefs), forwarding to the PlayerPrefs store (third-party asset).
using UnityEngine;

public static class ZPlayerPrefs
{
    public static void Save()
    {
        PlayerPrefs.Save();
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }
}
