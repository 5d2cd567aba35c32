// Working replacement for the anti-cheat toolkit's ObscuredPrefs (CodeStage.AntiCheat.ObscuredTypes), which no
// registry serves: the prefs live in memory, and Save writes them, plain, to prefs.json in
// Application.persistentDataPath, which is read back on first use in a later run.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		public static string CryptoKey;
		private static string m_Folder;
		private static Dictionary<string, string> m_Values;

		private static string FileName => Path.Combine (Application.persistentDataPath, "prefs.json");

		private static Dictionary<string, string> Values {
			get {
				if (m_Folder != Application.persistentDataPath) {
					m_Folder = Application.persistentDataPath;
					m_Values = File.Exists (FileName) ? JsonSerializer.Deserialize<Dictionary<string, string>> (File.ReadAllText (FileName)) : new Dictionary<string, string> ();
				}
				return m_Values;
			}
		}

		public static bool HasKey (string _Key) => Values.ContainsKey (_Key);

		public static void SetInt (string _Key, int _Value) => Values[_Key] = _Value.ToString ();

		public static int GetInt (string _Key) => HasKey (_Key) ? int.Parse (Values[_Key]) : 0;

		public static void SetBool (string _Key, bool _Value) => Values[_Key] = _Value.ToString ();

		public static bool GetBool (string _Key, bool _Default = false) => HasKey (_Key) ? bool.Parse (Values[_Key]) : _Default;

		public static void SetString (string _Key, string _Value) => Values[_Key] = _Value;

		public static string GetString (string _Key, string _Default = "") => Values.GetValueOrDefault (_Key, _Default);

		public static void Save () => File.WriteAllText (FileName, JsonSerializer.Serialize (Values));
	}
}
