/*
 * Stores typed values as text in SaveData, optionally passed through EncryptedData. Integers are
 * written as invariant-culture decimals, and arrays as comma-joined lists of those decimals. Every
 * typed getter reads through GetString, which returns the caller's default for an absent key or a
 * failed decryption. GetBool and SetBool are the exception: they use SaveData's integer calls
 * directly and skip the text path.
 */
using System.Globalization;

/// <summary>
/// Typed preferences kept through SaveData as text. With encrypted set, the text is stored encrypted
/// with EncryptedData; an empty string is stored as it is. Absent keys give false, 0, "" or an
/// empty array.
/// </summary>
public static class PlayerPrefsX
{
	public static bool GetBool(string key)
	{
		// Only a stored 1 reads as true; 0, 2 or an absent key all read as false.
		return SaveData.GetInt(key, 0) == 1;
	}

	public static void SetBool(string key, bool value)
	{
		SaveData.SetInt(key, value ? 1 : 0);
	}

	public static int GetInt(string key, bool encrypted)
	{
		return GetInt(key, 0, encrypted);
	}

	public static int GetInt(string key, int defaultValue, bool encrypted)
	{
		int value;
		string text = GetString(key, null, encrypted);
		// Text that does not parse, such as "", "12a" or the null default of an absent key,
		// returns defaultValue instead of throwing.
		return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static void SetInt(string key, int value, bool encrypted)
	{
		SetString(key, value.ToString(CultureInfo.InvariantCulture), encrypted);
	}

	public static string GetString(string key, bool encrypted)
	{
		return GetString(key, string.Empty, encrypted);
	}

	public static string GetString(string key, string defaultValue, bool encrypted)
	{
		if (!SaveData.HasKey(key))
		{
			return defaultValue;
		}
		string stored = SaveData.GetString(key);
		// Empty text skips decryption because SetString never encrypts an empty string, so the two
		// sides agree on "".
		if (!encrypted || stored.Length == 0)
		{
			return stored;
		}
		string plain = EncryptedData.Decrypt(stored);
		// A null result from Decrypt falls back to the caller's default, as an absent key does.
		if (plain == null)
		{
			return defaultValue;
		}
		return plain;
	}

	public static void SetString(string key, string value, bool encrypted)
	{
		if (value == null)
		{
			value = string.Empty;
		}
		// A null value is written as "", so it reads back as an empty string and not as a missing
		// key.
		SaveData.SetString(key, (encrypted && value.Length > 0) ? EncryptedData.Encrypt(value) : value);
	}

	public static int[] GetIntArray(string key, bool encrypted)
	{
		string text = GetString(key, string.Empty, encrypted);
		if (text.Length == 0)
		{
			return new int[0];
		}
		// Text "1,0,2" gives [1, 0, 2]. Unlike GetInt, int.Parse throws on a malformed element
		// such as the empty one in "3,,5".
		string[] parts = text.Split(',');
		int[] values = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			values[i] = int.Parse(parts[i], CultureInfo.InvariantCulture);
		}
		return values;
	}

	/// <summary>
	/// An array of defaultSize filled with defaultValue when the key is absent.
	/// </summary>
	public static int[] GetIntArray(string key, int defaultValue, int defaultSize, bool encrypted)
	{
		// The default array applies only when the key is absent; a key holding "" still returns a
		// zero-length array.
		if (!SaveData.HasKey(key))
		{
			int[] values = new int[defaultSize];
			for (int i = 0; i < defaultSize; i++)
			{
				values[i] = defaultValue;
			}
			return values;
		}
		return GetIntArray(key, encrypted);
	}

	public static void SetIntArray(string key, int[] values, bool encrypted)
	{
		string[] parts = new string[values.Length];
		for (int i = 0; i < values.Length; i++)
		{
			parts[i] = values[i].ToString(CultureInfo.InvariantCulture);
		}
		// An empty array joins to "", which is stored unencrypted and reads back as an empty
		// array.
		SetString(key, string.Join(",", parts), encrypted);
	}

	public static bool[] GetBoolArray(string key, bool encrypted)
	{
		int[] ints = GetIntArray(key, encrypted);
		bool[] values = new bool[ints.Length];
		for (int i = 0; i < ints.Length; i++)
		{
			// Any element other than 1 reads back as false.
			values[i] = ints[i] == 1;
		}
		return values;
	}

	public static void SetBoolArray(string key, bool[] values, bool encrypted)
	{
		int[] ints = new int[values.Length];
		for (int i = 0; i < values.Length; i++)
		{
			ints[i] = values[i] ? 1 : 0;
		}
		SetIntArray(key, ints, encrypted);
	}
}
