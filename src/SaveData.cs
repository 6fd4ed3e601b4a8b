/*
 * Static key-value store for save and config data, with two backends chosen by
 * Globals.isLORVOZABuild. When that flag is set, values live in two in-memory Hashtables that are
 * loaded lazily from files in a folder under the user's application-data directory; otherwise each
 * call goes straight to PlayerPrefs. In file mode each getter and setter first calls Init, and
 * setters change only memory until SaveToDisk writes both tables back. The save table is stored as
 * encrypted JSON through EncryptedData and the config table as plain JSON, and only HasKey and the
 * Int calls can reach the config table.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class SaveData : MonoBehaviour
{
	private const string _appRootFolder = "PlightOfTheZombie";
	private const string _defaultSaveFile = "save.bin";
	private const string _defaultConfigFile = "config.ini";

	private static string _rootSaveFolder = string.Empty;
	private static string _rootSaveFile = string.Empty;
	private static string _rootConfigFile = string.Empty;

	// Data
	private static bool _init = false;
	/// <summary>
	/// Both tables stay null until Init runs, and SaveToDisk checks for null, so calling it before
	/// any get or set writes nothing.
	/// </summary>
	private static Hashtable _saveData, _configData;

	// Constructors
	////////////////////////////////////////////////////////////////////////
	/* init */
	private static void Init() {
		// This guard means the files are read once per run; later calls work only on the in-memory
		// tables.
		if (_init) return;

		{
			_rootSaveFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			_rootSaveFolder = _rootSaveFolder + "\\" + _appRootFolder;
			_rootSaveFile = _rootSaveFolder + "\\" + _defaultSaveFile;
			_rootConfigFile = _rootSaveFolder + "\\" + _defaultConfigFile;

			// Directory ensure
			Directory.CreateDirectory(_rootSaveFolder);

			// Load data if exists...
			if (File.Exists(_rootSaveFile))
			{
				string incoming = File.ReadAllText(_rootSaveFile);
				if (incoming == null)
				{
					_saveData = new Hashtable();
				}
				else
				{
					// A null decrypt result or a null parse result leaves an empty table, so reads
					// fall back to their default values.
					string decrypted = EncryptedData.Decrypt(incoming);
					if (decrypted == null)
					{
						_saveData = new Hashtable();
					}
					else
					{
						_saveData = decrypted.hashtableFromJson();
						if (_saveData == null)
						{
							_saveData = new Hashtable();
						}
					}
				}
			}
			else
			{
				_saveData = new Hashtable();
			}

			// Load data if exists...
			if (File.Exists(_rootConfigFile))
			{
				string incoming = File.ReadAllText(_rootConfigFile);
				if (incoming == null)
				{
					_configData = new Hashtable();
				}
				else
				{
					// The config file is parsed directly as JSON, with no decryption step, unlike
					// the save file.
					_configData = incoming.hashtableFromJson();
					if (_configData == null)
					{
						_configData = new Hashtable();
					}
				}
			}
			else
			{
				_configData = new Hashtable();
			}
			_init = true;
		}
	}

	// Saving/Loading
	////////////////////////////////////////////////////////////////////////
	/* HasKey */
	public static bool HasKey(string key, bool configFile = false) {
		// In PlayerPrefs mode the configFile flag is ignored, because PlayerPrefs has a single key
		// space.
		if (Globals.isLORVOZABuild)
		{
			Init();

			if (configFile)
			{
				return _configData.ContainsKey(key);
			}
			return _saveData.ContainsKey(key);
		}
		else
		{
			return PlayerPrefs.HasKey(key);
		}
	}

	/* SaveToDidk */
	public static void SaveToDisk() {
		// Only file mode writes anything here; in PlayerPrefs mode this call does nothing.
		if (Globals.isLORVOZABuild)
		{
			// Save Data
			if (_saveData != null)
			{
				string str = _saveData.toJson();

				// Keep a uecrypted version of the file in the editor.
				if (Application.isEditor)
				{
					// In the editor, a plain JSON copy is written next to the save file with a
					// .txt suffix before the encrypted version.
					File.WriteAllText(_rootSaveFile + ".txt", str);
				}
				string crypt = EncryptedData.Encrypt(str);
				File.WriteAllText(_rootSaveFile, crypt);
			}

			// Save Config
			if (_configData != null)
			{
				string str = _configData.toJson();
				File.WriteAllText(_rootConfigFile, str);
			}
		}
	}

	/* SetString */
	public static void SetString(string key, string data) {
		// SetString, GetString, SetFloat and GetFloat use only the save table and never the config
		// table.
		if (Globals.isLORVOZABuild)
		{
			Init();
			_saveData[key] = data;
		}
		else
		{
			PlayerPrefs.SetString(key, data);
		}
	}

	/* GetString */
	public static string GetString(string key, string defaultValue = "") {
		string sVal = string.Empty;

		if (Globals.isLORVOZABuild)
		{
			Init();

			if (!_saveData.ContainsKey(key))
			{
				sVal = defaultValue;
			}
			else
			{
				sVal = _saveData.getString(key);
			}
		}
		else
		{
			sVal = PlayerPrefs.GetString(key, defaultValue);
		}
		return sVal;
	}

	/* SetInt */
	public static void SetInt(string key, int data, bool toConfigFile = false) {
		if (Globals.isLORVOZABuild)
		{
			Init();
			if (toConfigFile)
			{
				_configData[key] = data;
			}
			else
			{
				_saveData[key] = data;
			}
		}
		else
		{
			PlayerPrefs.SetInt(key, data);
		}
	}

	/* GetInt */
	public static int GetInt(string key, int defaultValue = 0, bool fromConfigFile = false) {
		int iVal = 0;

		if (Globals.isLORVOZABuild)
		{
			Init();

			// A read must use the same flag as the write: a value stored with toConfigFile true is
			// not found unless fromConfigFile is true.
			if (fromConfigFile)
			{
				if (!_configData.ContainsKey(key))
				{
					iVal = defaultValue;
				}
				else
				{
					iVal = _configData.getInt(key);
				}
			}
			else
			{
				if (!_saveData.ContainsKey(key))
				{
					iVal = defaultValue;
				}
				else
				{
					iVal = _saveData.getInt(key);
				}
			}
		}
		else
		{
			iVal = PlayerPrefs.GetInt(key, defaultValue);
		}
		return iVal;
	}

	/* SetFloat */
	public static void SetFloat(string key, float data) {
		if (Globals.isLORVOZABuild) {
			Init();
			_saveData[key] = data;
		} else {
			PlayerPrefs.SetFloat(key, data);
		}
	}

	/* GetFloat */
	public static float GetFloat(string key, float defaultValue = 0f) {
		float fVal = 0;

		if (Globals.isLORVOZABuild) {
			Init();
			
			if (!_saveData.ContainsKey(key)) {
				fVal = defaultValue;
			} else {
				fVal = _saveData.getFloat(key);
			} 
		} else {
			fVal = PlayerPrefs.GetFloat(key, defaultValue);
		}
		return fVal;
	}
}
