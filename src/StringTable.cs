/*
 * Loads localized strings from XML into one dictionary per language code and serves lookups from
 * the active one. The component is meant to be a single persistent instance: CreateSingleton puts
 * it on a GameObject kept across level loads, and Awake registers the first instance, reads the
 * saved language and parses the Resources asset named strings. Parsing ends by activating the
 * saved or XML default language, falling back to en.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using UnityEngine;

public class StringEntry
{
    public float size;
    public string data;
    public StringEntry(string data_, float size_)
    {
        size = size_;
        // XmlReader has already decoded attribute entities, so these replacements catch sequences
        // that survive that step, such as doubly escaped text. &amp; is replaced last, so
        // &amp;quot; ends up as the literal &quot; rather than a quote.
        data = data_.Replace("&quot;", "\"");
        data = data.Replace("\\n", "\n");
		data = data.Replace("&amp;", "&");
    }
}
public class StringTable : MonoBehaviour
{
    /// <summary>
    /// Keys longer than this are logged at load time, and Get and the Language lookups answer them
    /// with the key itself.
    /// </summary>
    public const int maxKeyLength = 32;

    public string currentLanguage = string.Empty;
    public string defaultLanguage = string.Empty;
    public string[] availableLanguages;

    public Dictionary<string, StringEntry> currentTable;
    public string testLookup;
    public string testResults;
    private bool _getWordCount;
    /// <summary>
    /// All parsed languages keyed by code; currentTable points at one of these dictionaries rather
    /// than at a copy.
    /// </summary>
    private Dictionary<string, Dictionary<string, StringEntry>> _languages;
    public static event System.Action onLanguageChanged;
	private static StringTable _instance  = null;
	
	public static StringTable GetInstance()
	{
		return _instance;
	}
	
	public static void CreateSingleton()
	{
		if (null != _instance)
			return;
		GameObject go = new GameObject(); 
		go.name = "StringTableSingleton";
		go.AddComponent<StringTable>();
		DontDestroyOnLoad(go);
	}

    private void Awake()
    {
        // A later instance leaves the registered one in place and loads nothing.
        if (null != _instance)
           return;

        _instance = this; //now a singletons. lmao.
        _languages = new Dictionary<string, Dictionary<string, StringEntry>>();
        currentTable = null;
        // The saved language is placed in defaultLanguage before parsing, so it takes priority
        // over the XML default attribute.
        defaultLanguage = SaveData.GetString("language", string.Empty);
        LoadStringTables();
    }

    private void OnDestroy()
    {
        // A second table never became the instance, so its destruction leaves the instance alone.
        if (_instance != this)
            return;
        _instance = null;
        currentTable = null;
    }

    public bool SetActiveLanguage(string languageCode)
    {
        // An unknown code changes nothing and returns false, and the caller then picks a fallback.
        if (_languages.ContainsKey(languageCode))
        {
            currentLanguage = languageCode;
            currentTable = _languages[languageCode];
            if (onLanguageChanged != null)
                onLanguageChanged();
            // The choice is stored through SaveData, so a later Awake starts in this language once
            // the data has been written out.
            SaveData.SetString("language", languageCode);

            return true;
        }
		
        return false;
    }

    // --------------------------
    public void LoadStringTables()
    {
        TextAsset textAsset = Resources.Load("strings", typeof(TextAsset)) as TextAsset;
        if (null == textAsset)
        {
            Debug.LogError("Could not load string table");
            return;
        }

        LoadStringTables(new StringReader(textAsset.text));
    }
    private void LoadExternalStringTables()
    {
        // This path clears every language first, whereas the Resources path clears only languages
        // that appear again in the new input.
        _languages.Clear();
        currentTable = null;
        // dataPath is relative to the resources folder, get a file handle that we can parse (we have to do it this way to get around security with XmlReader.Create (LoadXML))
        string filePath = Application.dataPath + "/../strings.xml";
        if (File.Exists(filePath))
        {
            using (StreamReader file = new StreamReader(filePath, Encoding.UTF8))
            {
                LoadStringTables(new StringReader(file.ReadToEnd()));
            }
        }
    }

    private void LoadStringTables(StringReader input)
    {
		// The XML is read in one forward pass: a language element selects or resets a dictionary,
		// string elements fill it, and the language end tag closes it.
		int wordCount = 0; 
		string currentLanguageCode = string.Empty;
		List<string> currentAvailableLanguages = new List<string>();
		Dictionary<string, StringEntry> currentDictionary = null;

        XmlReader xmlReader = XmlReader.Create(input);
        while (xmlReader.Read())
        {
            switch (xmlReader.NodeType)
            {
                case XmlNodeType.Element:

					// Get our default language
					if (xmlReader.Name == "languages")
					{
						string defaultLang = xmlReader.GetAttribute("default");
						// The XML default is used only when Awake read no saved language.
						if (defaultLang != null && defaultLanguage == string.Empty)
						{
							defaultLanguage = defaultLang;
						}
					}
					// Grab each language's string table
					else if (xmlReader.Name == "language")
					{
						string langCode = xmlReader.GetAttribute("code");
						currentLanguageCode = langCode;
						wordCount = 0;
						if (!_languages.ContainsKey(langCode))
						{
							_languages[langCode] = new Dictionary<string, StringEntry>();
						}
						else
						{
							// A repeated language code starts again from an empty dictionary,
							// dropping its earlier entries.
							_languages[langCode].Clear();
						}
						currentDictionary = _languages[langCode];
						currentAvailableLanguages.Add(langCode);
					}
					// Load the indevidual strings into the current string table
					else if (xmlReader.Name == "string")
					{
						string key = xmlReader.GetAttribute("key");
						// Strings outside any language element, or with an empty or missing key,
						// are skipped.
						if (null != currentDictionary)
						{
							if (key != null && key.Length > 0)
							{
								float size = 0.0f;
								string sizeAtt = xmlReader.GetAttribute("size");
								if (sizeAtt != null && sizeAtt.Length > 0)
								{
									// Parsing with the invariant culture reads "1.5" as 1.5
									// whatever the device locale is.
									size = float.Parse(sizeAtt, System.Globalization.CultureInfo.InvariantCulture);
								}
	
								if (key.Length > maxKeyLength)
								{
									Debug.LogError("Key " + key + " is too long, max key length = " + maxKeyLength);
								}
								if (_getWordCount)
								{
									wordCount++;
									string val = xmlReader.GetAttribute("value");
									for (int i = 0; i < val.Length; i++)
									{
										if (val[i] == ' ')
										{
											wordCount++;
										}
									}
								}
								                               
								StringEntry entry = new StringEntry(xmlReader.GetAttribute("value"), size);
								// A duplicate key within one language overwrites the earlier
								// entry.
								currentDictionary[key] = entry;
								
							}
						}
					}
					break;

				case XmlNodeType.EndElement:
					if (xmlReader.Name == "language")
					{
						if (_getWordCount)
						{	
							Debug.Log("Word count for language [" + currentLanguageCode + "] = " + wordCount);
						}
						currentLanguageCode = string.Empty;
						currentDictionary = null;
					}
					break;

				case XmlNodeType.Text:
				case XmlNodeType.ProcessingInstruction:
				case XmlNodeType.Comment:
				case XmlNodeType.XmlDeclaration:
					break;

				case XmlNodeType.EndEntity:
					break;
            }
        }
       	// If neither the chosen default nor en was loaded, currentTable keeps its old value (null
       	// on first load), and Get returns keys unchanged.
       	if (!SetActiveLanguage(defaultLanguage))
		{
			SetActiveLanguage("en");
		}
		// The list holds only the languages found in this input, in document order, and a repeated
		// code appears twice.
		availableLanguages = currentAvailableLanguages.ToArray();
    }

    private void Update()
    {
       
    }

    public static string Get(string key)
    {
		if (null == _instance)
		{
			return key;
		}
		
        Dictionary<string, StringEntry> currentTable = _instance.currentTable;
        if (!Application.isPlaying || currentTable == null || key.Length > maxKeyLength || !currentTable.ContainsKey(key))
        {
            return key;
        }
        return currentTable[key].data;
    }
}
