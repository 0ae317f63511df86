// Stand-in for EncryptedPlayerPrefs: values kept in UnityEngine.PlayerPrefs under a prefixed key, Base64-encoded.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class EncryptedPlayerPrefs
{
	static string Key(string key) { return "EPP_" + key; }

	static void Set(string key, string value) { PlayerPrefs.SetString(Key(key), Convert.ToBase64String(Encoding.UTF8.GetBytes(value ?? ""))); }

	static string Get(string key)
	{
		if (!PlayerPrefs.HasKey(Key(key))) return null;
		try { return Encoding.UTF8.GetString(Convert.FromBase64String(PlayerPrefs.GetString(Key(key)))); }
		catch (FormatException) { return null; }
	}

	public static bool HasKey(string key) { return PlayerPrefs.HasKey(Key(key)); }

	public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(Key(key)); }

	public static void SetString(string key, string value) { Set(key, value); }

	public static string GetString(string key, string defaultValue = "") { return Get(key) ?? defaultValue; }

	public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }

	public static int GetInt(string key, int defaultValue = 0)
	{
		int value;
		return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }

	public static float GetFloat(string key, float defaultValue = 0f)
	{
		float value;
		return float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}
}
