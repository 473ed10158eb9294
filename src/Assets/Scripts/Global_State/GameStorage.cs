/*
 * Typed read and write wrappers over SPrefs that keep every value as a string under a
 * "game."-prefixed key, converting ints, floats and bools with System.Convert.
 */
using System;

public static class GameStorage
{
    private const string GAME_KEY_PREFIX = "game.";

    // STRING
    public static string GetValue(string key, string def = "")
    {
        string val = SPrefs.GetString(GenerateDBKey(key));

        // A missing or empty stored string yields the default, so saving "" reads back as def.
        if (string.IsNullOrEmpty(val))
            val = def;

        return val;
    }

    // INT
    public static int GetValue(string key, int def = 0)
    {
        // The default is turned into a string and parsed back; a stored string that isn't a valid
        // integer makes Convert.ToInt32 throw FormatException.
        return System.Convert.ToInt32(GetValue(key, System.Convert.ToString(def)));
    }

    // FLOAT
    public static float GetValue(string key, float def = 0.0f)
    {
        return (float)System.Convert.ToDouble(GetValue(key, System.Convert.ToString(def)));
    }

    // BOOLEAN
    public static bool GetValue(string key, bool def = false)
    {
        return System.Convert.ToBoolean(GetValue(key, System.Convert.ToString(def)));
    }

    // STRING
    public static void SetValue(string key, string val)
    {
        SPrefs.SetString(GenerateDBKey(key), val);
    }

    // INT
    public static void SetValue(string key, int val)
    {
        SetValue(key, System.Convert.ToString(val));
    }

    // FLOAT
    public static void SetValue(string key, float val)
    {
        SetValue(key, System.Convert.ToString(val));
    }

    // BOOLEAN
    public static void SetValue(string key, bool val)
    {
        SetValue(key, System.Convert.ToString(val));
    }

    public static void DeleteKeyValue(string key)
    {
        SPrefs.DeleteKey(GenerateDBKey(key));
    }

    private static string GenerateDBKey(string key)
    {
        // For example, "DefaultLanguage" becomes "game.DefaultLanguage".
        return string.Format("{0}{1}", GAME_KEY_PREFIX, key);
    }
}
