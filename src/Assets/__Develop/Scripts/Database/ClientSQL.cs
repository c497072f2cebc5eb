using UnityEngine;
using System;
using System.Collections;

public class ClientSQL: MonoBehaviour {

	public const string configFileName = "config.xml";

	static IDataBase dataBase = GetDataBase();
	static Hashtable config = LoadConfig();

	static IDataBase GetDataBase() {
		print("Use XML database");
		return new XMLBase();
	}

	public static string GetTranslate(string key) {
		return dataBase.GetTranslate(key, TranslateTypes.None);
	}
	
	public static string GetTranslate(string key, TranslateTypes type) {
		return dataBase.GetTranslate(key, type);
	}

	public static string GetTranslate(string key, Languages lang) {
		return dataBase.GetTranslate(key, TranslateTypes.None, lang);
	}

	public static string GetTranslate(string key, TranslateTypes type, Languages lang) {
		return dataBase.GetTranslate(key, type, lang);
	}

	/// <summary>
	/// Sets the translate in base for some text. Langueage value for Globals.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="type">Type.</param>
	/// <param name="lng_key">Lng_key.</param>
	public static void SetTranslate(string key, TranslateTypes type, string lng_key) {
		SetTranslate(key, type, lng_key, Global.lang);
	}

	/// <summary>
	/// Sets the translate in base for some text. Langueage set manually.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="type">Type.</param>
	/// <param name="lng_key">Lng_key.</param>
	/// <param name="lang">Lang.</param>
	public static void SetTranslate(string key, TranslateTypes type, string lng_key, Languages lang) {
		dataBase.SetTranslate(key, type, lng_key, lang);
	}

	/// <summary>
	/// Dialogs the load.
	/// </summary>
	/// <returns>The load.</returns>
	/// <param name="dialogId">Dialog identifier.</param>
	public static Dialog DialogLoad(int dialogId) {
		return dataBase.DialogLoad(dialogId);
	}

	/// <summary>
	/// Dialogs the load translated.
	/// </summary>
	/// <returns>The load translated.</returns>
	/// <param name="dialogId">Dialog identifier.</param>
	public static Dialog DialogLoadTranslate(int dialogId) {
		Dialog dialog = DialogLoad(dialogId);
		if(dialog == null) {
			return null;
		}
		dialog.name = GetTranslate(dialog.name);
		dialog.text = GetTranslate(dialog.text);
		foreach (DialogAnswer ans in dialog.answers) {
			ans.name = GetTranslate(ans.name);
		}
		return dialog;
	}

	/// <summary>
	/// Gets the config parameter.
	/// </summary>
	/// <returns>The config parameter.</returns>
	/// <param name="key">Key.</param>
	public static string GetConfigParam(string key) {
		if(!config.ContainsKey(key)) {
			Debug.LogWarning("Error! GetConfigParam try to get unpresent value.");
			config[key] = "0";
		}
		return (string)config[key];
	}

	/// <summary>
	/// Sets the configuration parameter.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="val">Value.</param>
	public static void SetConfigParam(string key, string val) {
		config[key] = val;
		Debug.Log("Set config param, key=" + key + " value=" + val);
	}

	static Hashtable LoadConfig() {
		MenuLoad.CheckSaveDirectory();

		Hashtable result;
		if(!XMLBase.LoadXMLDataFromFile(MenuLoad.savePath + configFileName, out result)) {
			result = GetDefaultConfig();
		}

		return result;
	}

	public static Hashtable GetDefaultConfig() {
		Debug.Log("Load default config params.");
		Hashtable result = new Hashtable();
		
		result.Add("profile",		"Player");
		result.Add ("health_bars", 	"True");
		result.Add ("showGrid", 	"True");
		result.Add ("graphics", 	"1");
		result.Add ("language", 	"eng");
		
		result.Add ("musicVolume", 	"100");
		result.Add ("sfxVolume", 	"100");
		result.Add ("ambienceVolume","100");
		return result;
	}

	/// <summary>
	/// Saves the config parameters.
	/// </summary>
	public static void SaveConfigParams() {
		Debug.Log("Save config params.");
		MenuLoad.CheckSaveDirectory();
		XMLBase.SaveHashToXML(MenuLoad.savePath + configFileName, config);
	}
}
