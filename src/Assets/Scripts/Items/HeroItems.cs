/*
 * Holds the full item catalogue and the hero's owned items and opened chests, and persists them to
 * a per-profile items.dat file. Static initializers load the catalogue from Resources first, then
 * the profile's progress. The file layout is fixed: version string, item count and items, chest
 * count and chest ids, achievements, head name, money, and a helper flag from version 1.002 on.
 * LoadProgress, SaveProgress and CreateNewProfileFile must keep that order in step. GetRandomItem
 * rolls a quality from the current level, and GetItemByQuality upgrades a matching item through
 * UpdateItem, which saves at once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using UnityEngine;
public static class HeroItems {
	public class Progress {
		public Dictionary<string,Item> items;
		public SortedList<int,bool> openedShests;
		public Dictionary<string,Achieve> achievements;
	}
	/// <summary>
	/// Declaration order matters: all must exist before current is built, because LoadProgress
	/// resets qualities in all.Values.
	/// </summary>
	public static Dictionary<string,Item> all = LoadAllItems();
	public static Dictionary<string,Item> current = LoadItems(Global.profile);
	public static SortedList<int,bool> openedShests;
	/// <summary>
	/// A list copy of the catalogue, so random picks can use an index.
	/// </summary>
	public static List<Item> allValues=new List<Item>(all.Values);
	public  static float versionProgressLoaded;
	/// <summary>
	/// Returns the owned item, or loads it by name and caches it in current; returns null if it
	/// cannot be loaded.
	/// </summary>
	static Item GetItem(string name) {
		Item item;
		if (!current.TryGetValue(name,out item)) {
			item = Item.LoadItem(name);
			if (item!=null) current.Add (name,item);
		}
		return item;
    }
	/// <summary>
	/// Only upgrades: it returns true and saves the whole progress only when the new quality is
	/// strictly higher than the stored one.
	/// </summary>
	public static bool UpdateItem(string name,int quality) {
		Item curItem = GetItem(name);
		if (curItem!=null && curItem.quality<quality) {
			curItem.quality=quality;
			curItem.ShowItem();
			SaveItems();
            return true;
			} else {Debug.Log("Такая вещь уже есть у игрока");}
            return false;
		}
	/// <summary>
	/// Replaces the owned items, the chest set and Achievements.current with what is on disk.
	/// </summary>
	public static void ReLoadProgress() {
		Progress p=LoadProgress(Global.profile);
		HeroItems.current=p.items;
		HeroItems.openedShests=p.openedShests;
		Achievements.current=p.achievements;
	}
static Dictionary<string,Item> LoadAllItems() {
		UnityEngine.Object[] objs = Resources.LoadAll("Items",typeof(Item));
		// Every catalogue item gets quality -1, which is below any quality (0–2) that random rolls
		// ask for, so each one is eligible. Add throws on duplicate names.
		Dictionary<string,Item> returnItems=new Dictionary<string, Item>(objs.Length+2);
		foreach (UnityEngine.Object o in objs) {
			returnItems.Add(o.name, o as Item);
		(o as Item).quality=-1;
			}
		return returnItems;
	}
static Dictionary<string,Item> LoadItems(string profile) {
		Debug.Log("LoadItems()->LoadProgress()");
		HeroItems.Progress p=LoadProgress(profile);
		HeroItems.openedShests=p.openedShests;
		return p.items;
	}
/// <summary>
/// A failed read, a missing file or an out-of-range version each return empty progress, and then
/// the head, money and helper flag are left untouched.
/// </summary>
public static HeroItems.Progress LoadProgress(string profile) {
	string itemPath=MenuLoad.savePath+profile+"/items.dat";
	if (File.Exists(itemPath)) {
	byte[] toDeserilize;
	try { toDeserilize=File.ReadAllBytes(itemPath);}
	catch (Exception e) {
		MonoBehaviour.print("Can't load items! "+e.Message);
		return ErrorLoadFromFile();}
	// Read cursor, advanced by every Serializer call below.
	int deserilizeLenth=0;
			
	float saveVersion=float.Parse(Serializer.GetString(ref deserilizeLenth,toDeserilize));
	// Accepts versions from Global.startVersion to Global.saveItemVersion, both inclusive.
	if (saveVersion<Global.startVersion || Global.saveItemVersion<saveVersion) {
		Debug.Log("Can't restore items! Wrong save file version.");
		return ErrorLoadFromFile();}
	versionProgressLoaded=saveVersion;
	foreach (Item item in all.Values) {
		item.quality=-1;
		}
	int heroItemsCount=Serializer.GetInt(ref deserilizeLenth,toDeserilize);
	Progress p=new Progress();
	p.items=new Dictionary<string, Item>(heroItemsCount+4);
	for (int i=0; i<heroItemsCount; i++) {
		Item item=Item.LoadItem(ref deserilizeLenth,toDeserilize);
		// Unloadable items are skipped, and a duplicate name throws.
		if (item!=null) p.items.Add(item.name,item);
		}
	Debug.Log("Hero items was loaded. Total "+p.items.Count+".");
	// The count variable is reused for the number of opened chests.
	heroItemsCount=Serializer.GetInt(ref deserilizeLenth,toDeserilize);
	p.openedShests=new SortedList<int, bool>();
	for (int i=0; i<heroItemsCount; i++) {
		p.openedShests.Add(Serializer.GetInt(ref deserilizeLenth,toDeserilize),true);
		}
	p.achievements=Achievements.LoadFromData(ref deserilizeLenth,toDeserilize);
	Head.current=Head.LoadHead(Serializer.GetString(ref deserilizeLenth,toDeserilize));
	Engine.moneySetFromData(Serializer.GetInt(ref deserilizeLenth,toDeserilize));
	// Saves older than 1.002 end after money, so the flag is read only from newer files.
	if (versionProgressLoaded>=1.002f) {
		Engine.isHelperTurnBack=Serializer.GetBool(ref deserilizeLenth,toDeserilize);
		}
	return p;
	} else {
	Debug.Log("Can't load items! Could not find file.");
	return ErrorLoadFromFile();
	}
}
/// <summary>
/// Empty but non-null collections, so callers can use the result directly.
/// </summary>
static Progress ErrorLoadFromFile() {
	Progress p=new Progress();
	p.openedShests=new SortedList<int, bool>();
	p.items=new Dictionary<string, Item>();
	p.achievements=new Dictionary<string, Achieve>();
	return p;
	}
public static void SaveItems() {
	Debug.Log("SaveItems()->");
SaveProgress();
	}
	/// <summary>
	/// Saves progress for current player
	/// </summary>
	public static void SaveProgress() {
		// Writes fields in exactly the order LoadProgress reads them. File.Create replaces any
		// existing file.
		string itemPath=MenuLoad.savePath+Global.profile+"/items.dat";
	Stream stream=File.Create(itemPath);
		Serializer.SerializeString(Global.saveItemVersion.ToString(),stream);
	Serializer.SerializeInt(current.Count,stream);
	foreach (Item item in current.Values) {
		item.Serialize(stream);
		}
	Serializer.SerializeInt(openedShests.Count,stream);
	foreach (int cur in openedShests.Keys) {
		Serializer.SerializeInt(cur,stream);
		}
		Achievements.SerializeAchievements(stream);
		
	Serializer.SerializeString(Head.current.name,stream);
	Serializer.SerializeInt(Engine.money,stream);
	Serializer.SerializeBool(Engine.isHelperTurnBack,stream);
	stream.Close();
	}
	/// <summary>
	/// Writes a fresh save in the same layout: no items, no chests, a zero in the achievements
	/// slot, the chosen head, zero money and the flag off.
	/// </summary>
	public static void CreateNewProfileFile(string profile,Head head) {
	Stream stream=File.Create(MenuLoad.savePath+profile+"/items.dat");
		Serializer.SerializeString(Global.saveItemVersion.ToString(),stream);
	Serializer.SerializeInt(0,stream);
	Serializer.SerializeInt(0,stream);
	Serializer.SerializeInt(0,stream);
	Serializer.SerializeString(head.name,stream);
	Serializer.SerializeInt(0,stream);
	Serializer.SerializeBool(false,stream);
	MonoBehaviour.print("Create new items file for "+profile);
	stream.Close();
	}
	public static bool GetRandomItem(int quality) {
		Debug.Log("Начальное качество "+quality);
		// The level shifts the roll by 5 per level away from 12. At level 12 the offset is 0, so
		// r<30 lowers the quality and r>80 raises it. At level 20 the offset is 40: it never
		// lowers, r>40 raises once and r>90 raises twice. At level 6 it never raises. The result
		// is clamped to 0–2.
		float levelMod = (Application.loadedLevel-5-7)*5;
		Debug.Log("Модификатор локации "+levelMod);
		float delta=30-levelMod;
		float average=80-levelMod;
		float strong=130-levelMod;
		float perchance=UnityEngine.Random.Range(0f, 100f);
		Debug.Log("r:"+perchance.ToString("0.0")+" d:"+delta+" a:"+average+" s:"+strong);
		if (perchance<delta) {quality--;}
		else if (perchance>average) {quality++;}
		if (perchance>strong) {quality++;}
		quality=Mathf.Clamp(quality,0,2);
		Debug.Log("Качество с учем везения "+quality);
		return GetItemByQuality(quality);
	}
	public static bool GetItemByQuality(int quality) {
		Item itemToGo=null;
		for (int try1=0; try1<12; try1++) {
			// Taking the fractional part of a value from 0 to 3 gives 0 to 1, which is scaled and
			// rounded to an index from 0 to Count-1. Twelve random tries come first.
			float curRandom=UnityEngine.Random.Range(0f, 3f)%1f;
			itemToGo=allValues[Mathf.RoundToInt((allValues.Count-1)*curRandom)];
			if (itemToGo.quality<quality && itemToGo.isRandomItem) {
				UpdateItem(itemToGo.name,quality);
				return true;
				}
			}
		// Fallback: the first eligible item in catalogue order.
		for (int i=0; i<allValues.Count; i++) {
			itemToGo=allValues[i];
			if (itemToGo.quality<quality && itemToGo.isRandomItem) {
				UpdateItem(itemToGo.name,quality);
				return true;
			}
		}
		Debug.Log("Не смог найти подходящего предмета c качеством "+quality);
		// Only debug builds dump every item's quality.
		if (Debug.isDebugBuild) {
		string debugMessage="Current Item state list:\n";
		foreach (Item cur in allValues) {
			debugMessage+=cur.name+":"+cur.quality+"\n";
			}
		Debug.Log(debugMessage);
			}
		return false;
		}
	/// <summary>
	/// Runs the same roll for levels 5 to 25, with 10 random tries and no ordered fallback. It
	/// gives real items and saves them.
	/// </summary>
	public static void GetRandomItemsFotFullGameForTesting(int quality) {
		Debug.Log("Начальное качество "+quality);
		int heroQuality=quality;
		for (int i=5; i<26; i++) {
		quality=heroQuality;
			// Skips levels 5, 9, 13, 17, 21 and 25.
			if ((i-5)%4==0) {continue;}
		float levelMod = (i-5-7)*5;
		Debug.Log("Модификатор локации "+levelMod);
		float delta=30-levelMod;
		float average=80-levelMod;
		float strong=130-levelMod;
		float perchance=UnityEngine.Random.Range(0f, 100f);
		Debug.Log("r:"+perchance.ToString("0.0")+" d:"+delta+" a:"+average+" s:"+strong);
		if (perchance<delta) {quality--;}
		else if (perchance>average) {quality++;}
		if (perchance>strong) {quality++;}
		quality=Mathf.Clamp(quality,0,2);
		Debug.Log("Качество с учем везения "+quality);
		Item itemToGo=null;
		bool isItemFound=false;
		for (int try1=0; try1<10; try1++) {
			float curRandom=UnityEngine.Random.Range(0f, 3f)%1f;
			itemToGo=allValues[Mathf.RoundToInt((allValues.Count-1)*curRandom)];
			if (itemToGo.quality<quality && itemToGo.isRandomItem) {
				UpdateItem(itemToGo.name,quality);
				isItemFound=true;
				break;
				}
			}
			if (!isItemFound) {Debug.Log("Не смог найти подходящего предмета");}
		Debug.Log("---->>>>>>>----");
		}
		}
	public static bool CheckTreasure(Treasure toCheck) {
		// The chest id is level*1000+z, so level 7, z 42 gives 7042. Ids stay distinct only while
		// z is from 0 to 999.
		int treasureId=Application.loadedLevel*1000+toCheck.z;
		Debug.Log("id="+treasureId);
		if (openedShests.ContainsKey(treasureId) && openedShests[treasureId]) {
			Debug.Log("этот ящик уже открывался");
			return false;}
		// Marks the chest in memory only; it reaches disk on the next SaveProgress.
		openedShests[treasureId]=true;
		return true;
		}
}
