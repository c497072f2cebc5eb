/*
 * Holds one achievement's progress, either a number or a set of accumulated keys, and turns it
 * into a level using the three showProgress thresholds. CheckForShow reports newly crossed
 * thresholds, and ShowAchieve plays a sound, opens MenuAchieve and grants an item; when control is
 * busy, the popup waits for turn end. LoadAchieve pairs a Resources asset with saved progress,
 * read in the same order Serialize writes it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class Achieve : MonoBehaviour {

	public enum AchieveTypes {	Instant, Progress, Accumulation, Steam, info	}

	[HideInInspector]
	public string lng_descr;
	[HideInInspector]
	public string lng_progress;

	public AchieveTypes type;
	public string descr			= "Achieve description.";
	public string progressName	= "Progress total";

	[HideInInspector]
	public float progress;//Displayed progress
	public Dictionary<string, float> accumulation = new Dictionary<string, float>();

	public Item prize;
	public float importance = 100;//Prize priority to show from users inventory
	public float progressImportance = 1;

	public int[] showProgress;
	public Texture2D[] pictures;

	/// <summary>
	/// Returns difficult for displayed progress.
	/// </summary>
	/// <returns>The difficult.</returns>
	public int GetDifficult() {
		if(type == AchieveTypes.Instant) {
			return (int)progress;
		} else {
			// The level counts progress plus accumulated keys; with showProgress {1,5,10} and a
			// count of 6, the first threshold above it is at index 2, so the result is 2.
			int d = (int)progress+accumulation.Count;
			for(int i=0;i<3;++i) {
				if(showProgress[i] > d) {
					return i;
				}
			}
			//it is max;
			return 3;
		}
	}

	public bool CheckForShow(float oldValue) {
		if(type == AchieveTypes.Instant) {
			ShowAchieve((int)progress);
			return true;
		} else {
			int val = (int)progress + accumulation.Count;
			// Scans from the highest threshold down, so only the top level crossed since oldValue
			// is shown; old 4 and new 10 with {1,5,10} shows level 3. This needs at least three
			// thresholds.
			for(int i=2;i>-1;--i) {
				if(showProgress[i] <= val && showProgress[i] > oldValue) {
					ShowAchieve(i+1);
					return true;
				}
			}
		}
		return false;
	}

	private void ShowAchieve(int difficult) {
		print("New achievement show! " + descr + " " + GetProgressToShow()+" difficult_"+difficult);
		if(Engine.IsControllIsFree()) {
			SoundMaster.PlayEffectAfter(0, Defaults.instance.soundNewAchieve, Hero.activeHero.transform.position);
			// Item quality is the level minus one.
			if(prize == null) {
				MenuAchieve.Create(this, delegate() { HeroItems.GetItemByQuality(difficult-1); }, 4);
			} else {
				MenuAchieve.Create(this, delegate() { HeroItems.UpdateItem(prize.name, difficult-1); }, 4);
			}
		} else {
			// Control is busy, so the item is granted now but the popup waits for turn end.
			Engine.onTurnEnd.Enqueue(OnTurnEnd);
			if(prize == null) {
				HeroItems.GetItemByQuality(difficult-1);
			} else {
				HeroItems.UpdateItem(prize.name, difficult-1);
			}
		}
	}

	/// <summary>
	/// Returns progress to show for user.
	/// </summary>
	/// <returns>The progress to show.</returns>
	public string GetProgressToShow() {
		if(type == AchieveTypes.Instant) {
			return string.Empty;
		} else if(type == AchieveTypes.Progress) {
			return progress.ToString("0");
		} else {
			return accumulation.Count.ToString();
		}
	}

	void OnTurnEnd() {
		SoundMaster.PlayEffectAfter(0, Defaults.instance.soundNewAchieve, Hero.activeHero.transform.position);
		// The popup only appears if the hero is still alive; the prize was already granted.
		if(Hero.activeHero.lifePart > 0) {
			MenuAchieve.Create(this, delegate() {}, 4);
		}
	}

	/// <summary>
	/// Gets the inportance of this achieve. 
	/// Need for inventory to sort more importance achieves prizes.
	/// </summary>
	/// <returns>The inportance.</returns>
	public float GetInportance() {
		return importance + (progress+accumulation.Count) * progressImportance;
	}

	public static Achieve LoadAchieve(string name, ref int index, byte[] data) {
		Achieve result = LoadAchieve(name);
		// Reads progress, then the key count, then key/value pairs, in the exact order Serialize
		// writes them.
		result.progress = Serializer.GetFloat(ref index, data);
		int count = Serializer.GetInt(ref index, data);
		result.accumulation = new Dictionary<string, float>(count + 2);
		for(int i=0;i<count;++i) {
			result.accumulation.Add(Serializer.GetString(ref index, data), 
			                        Serializer.GetFloat(ref index, data));
		}
		return result;
	}

	/// <summary>
	/// Loads the achieve by file path in resourses.
	/// </summary>
	/// <returns>The achieve.</returns>
	/// <param name="name">Name.</param>
	public static Achieve LoadAchieve(string name) {
		Achieve res = Resources.Load("Achievements/"+name, typeof(Achieve)) as Achieve;
		if(!res) {
			Debug.LogError("Could not load achieve names as "+name+"!\n");
		}
		// Loaded progress starts at zero, and the display texts are translated from descr and
		// progressName.
		res.progress = 0;
		res.lng_descr = ClientSQL.GetTranslate(res.descr);
		res.lng_progress = ClientSQL.GetTranslate(res.progressName);
		return res;
	}

	public void Serialize(Stream stream) {
		Serializer.SerializeFloat(progress, stream);

		// A null dictionary is written as zero entries, so loading still reads a count.
		if(accumulation == null) {
			Serializer.SerializeInt(0, stream);
		} else {
			Serializer.SerializeInt(accumulation.Count, stream);
			foreach (var item in accumulation) {
				Serializer.SerializeString(item.Key, stream);
				Serializer.SerializeFloat(item.Value, stream);
			}
		}
	}
	
}
