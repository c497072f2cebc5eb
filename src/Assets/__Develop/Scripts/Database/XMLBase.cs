/*
 * Serves localized strings parsed from XML text assets in Resources/Localizations and stores
 * config values in PlayerPrefs. The current language's table is loaded lazily into the static data
 * table through a self-replacing delegate, while other languages are parsed afresh on each
 * request.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections;
using System.IO;

public class XMLBase : IDataBase {

	string IDataBase.GetTranslate(string key, TranslateTypes type) {
		return GetTranslate(key);
	}

	string IDataBase.GetTranslate(string key, TranslateTypes type, Languages lang) {
		if(lang != Global.lang) {
			Hashtable other = GetXMLData(lang);
			// A key missing from the other language falls back to the key itself, and nothing is
			// cached.
			return other.ContainsKey(key) ? other[key] as string : key;
		}
		return GetTranslate(key);
	}

	void IDataBase.SetTranslate(string key, TranslateTypes type, string val, Languages lang) {
		if(lang != Global.lang) return; // only the current language's table is kept (the other is read from its file)
		// Loading first stops the later lazy load from replacing the table and dropping this
		// write.
		UpdateDataConnection();
		data[key] = val;
	}

	Dialog IDataBase.DialogLoad(int id) {
		return new Dialog();
	}

	static Hashtable data;

	/// <summary>
	/// Once a load does not throw, the delegate becomes a no-op, so the table is read only once.
	/// After an exception it stays UpdateData, so the next call retries, and the table is empty
	/// until then.
	/// </summary>
	static VoidFunction UpdateDataConnection = UpdateData;
	static void UpdateData() {
		try {
			data = GetXMLData(Global.lang);
		} catch(Exception e) {
			MonoBehaviour.print("Error! Can't load from resources: "+e.Message);
			data = new Hashtable(4);
			return;
		}

		UpdateDataConnection = delegate() {
			return;
		};
	}

	static Hashtable GetXMLData(Languages lang) {
		Hashtable result = new Hashtable(256);
		TextAsset textDataBase = (TextAsset) Resources.Load("Localizations/"+lang, typeof(TextAsset));
		if(!textDataBase) {
			MonoBehaviour.print("Error! Can't read localization data from resourses.");
			return new Hashtable(256);
		}
		ParseXMLText(textDataBase.text, result);
		Resources.UnloadAsset(textDataBase);
		
		return result;
	}
	
	static void ParseXMLText(string text, Hashtable result) {
		XmlTextReader reader = new XmlTextReader(new System.IO.StringReader(text));
		reader.XmlResolver = null;
		reader.WhitespaceHandling = WhitespaceHandling.None;
		string key = string.Empty;
		string val = string.Empty;
		while(reader.Read()) {        
			if(reader.NodeType == XmlNodeType.Element && reader.Name == "row") {
				// Reads up to the closing row tag. key and val are not reset between rows, so a
				// row lacking one keeps the previous row's value. For example,
				// <row><key>hi</key><val>Hello</val></row> stores hi mapped to Hello.
				while(reader.Read() && reader.Name != "row") {
					if(reader.NodeType==XmlNodeType.Element && reader.Name=="key" && reader.Read()) {
						key = reader.Value;
					}

					if(reader.NodeType==XmlNodeType.Element && reader.Name=="val" && reader.Read()) {
						val = reader.Value;
					}
				}
				result[key] = val;
			}
		}
	}

	/// <summary>
	/// Saves the hash to player preferences.
	/// </summary>
	/// <param name="filePath">File path.</param>
	/// <param name="hash">Hash.</param>
	public static void SaveHashToXML(string filePath, Hashtable hash) {
		foreach (string key in hash.Keys) {
			PlayerPrefs.SetString(key, hash[key] as string);
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// sourcePath is not read. Each default key takes its PlayerPrefs value when one is stored,
	/// else the default, and the result is always true.
	/// </summary>
	public static bool LoadXMLDataFromFile(string sourcePath, out Hashtable result) {
		Hashtable compare = ClientSQL.GetDefaultConfig();
		result = new Hashtable(compare.Count);

		foreach (string key in compare.Keys) {
			if(PlayerPrefs.HasKey(key)) {
				result[key] = PlayerPrefs.GetString(key);
			} else {
				result[key] = compare[key];
			}
		}
		return true;
	}

	static string GetTranslate(string key) {
		UpdateDataConnection();
		// A missing key is stored mapped to itself, so it is returned as is and reported only on
		// its first lookup.
		if(!data.ContainsKey(key)) {
			data[key] = key;
			MonoBehaviour.print("Data could not has key: " + key);
		}
		return data[key] as string;
	}
}
