/*
 * Static lookups into the StringTable singleton's active table: the text, the whole entry, or
 * whether a key exists. Each one falls back to the key, null or false when there is no instance,
 * play mode is off, no table is active, the key is longer than maxKeyLength, or the key is absent.
 */
using System.Collections.Generic;
using UnityEngine;

public class Language
{
	public static string Get(string key)
	{
		if (null == StringTable.GetInstance()) {
			return key;
		}
		
        Dictionary<string, StringEntry> currentTable = StringTable.GetInstance().currentTable;
        if (!Application.isPlaying || currentTable == null || key.Length > StringTable.maxKeyLength || !currentTable.ContainsKey(key))
        {
            return key;
        }
        // For example, Get("menu") called before any table has loaded returns "menu" unchanged.
        return currentTable[key].data;
    }
	
	public static StringEntry GetEntry(string key)
	{
		if (null == StringTable.GetInstance()) {
			return null;
		}
		
        Dictionary<string, StringEntry> currentTable = StringTable.GetInstance().currentTable;
        if (!Application.isPlaying || currentTable == null || key.Length > StringTable.maxKeyLength || !currentTable.ContainsKey(key))
        {
            return null;
        }
        return currentTable[key];
	}

	public static bool KeyExists(string key)
	{
		if (null == StringTable.GetInstance()) {
			return false;
		}
		
		Dictionary<string, StringEntry> currentTable = StringTable.GetInstance().currentTable;
        if (!Application.isPlaying || currentTable == null || key.Length > StringTable.maxKeyLength || !currentTable.ContainsKey(key))
        {
            return false;
        }
		return true;
	}
}
