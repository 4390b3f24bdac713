using System;
using System.Collections;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

public static class MyUtility
{
	// Typed reads from a decoded JSON object.
	public class HashTableWrapper
	{
		Hashtable table;

		public HashTableWrapper(Hashtable table)
		{
			this.table = table;
		}

		// The default when the key is missing or null; JSON numbers (double) convert to the asked type.
		public T GetValue<T>(string key, T defaultValue)
		{
			object v = table[key];
			if (v == null) return defaultValue;
			if (v is T) return (T)v;
			return (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
		}
	}

	// "major.minor.patch" as major*1000000 + minor*1000 + patch ("1.2" -> 1002000), so a later
	// version gives a larger int; a missing or non-numeric part counts as 0.
	public static int stringToVersion(string version)
	{
		int v = 0;
		string[] parts = (version ?? "").Split('.');
		for (int i = 0; i < 3; i++)
		{
			int n = 0;
			if (i < parts.Length) int.TryParse(parts[i].Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out n);
			v = v * 1000 + n;
		}
		return v;
	}

	// MD5 (lower-case hex) of the text's UTF-8 bytes.
	public static string Md5(string s)
	{
		return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
	}

	// True when any network interface is up, loopback included: the game's server may be on
	// this machine (the server stand-in is).
	public static bool CheckNetWork()
	{
		foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
			if (n.OperationalStatus == OperationalStatus.Up) return true;
		return false;
	}
}
