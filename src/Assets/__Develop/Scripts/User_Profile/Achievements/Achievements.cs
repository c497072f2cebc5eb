using UnityEngine;
using System.Collections.Generic;

public static class Achievements {
	/// <summary>
	/// Current loaded profile achievements
	/// </summary>
	public static Dictionary<string, Achieve> current = LoadAchievements(Global.profile);

	/// <summary>
	/// Gets the current achieve.
	/// </summary>
	/// <returns>The achieve.</returns>
	/// <param name="name">Name.</param>
	private static Achieve GetAchieve(string name) {
		Achieve res;
		if(!current.TryGetValue(name, out res)) {
			//it is not in loaded achieves list
			res = Achieve.LoadAchieve(name);
			current.Add(name, res);
		}
		return res;
	}

	/// <summary>
	/// Updates the achieve if new progress is better, then saved in profile.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="progress">Progress.</param>
	public static void UpdateAchieve(string name, float progress) {
		Achieve achi = GetAchieve(name);
		if(achi.progress < progress) {
			float old = achi.progress;
			achi.progress = progress;
			if(achi.CheckForShow(old)) {
				SaveAchievements();
			}
		}
	}

	public static void AddAchieve(string name, float progress) {
		Achieve achi = GetAchieve(name);
		achi.progress += progress;
		if(achi.CheckForShow(achi.progress-progress)) {
			SaveAchievements();
		}
	}

	/// <summary>
	/// Adds the achieves value for new key with some val.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="key">Key.</param>
	/// <param name="val">Value.</param>
	public static void AddAchieve(string name, string key, float val) {
		Achieve achi = GetAchieve(name);
		if(!achi.accumulation.ContainsKey(key)) {
			achi.accumulation.Add(key, val);
			if(achi.CheckForShow(achi.accumulation.Count-1)) {
				SaveAchievements();
			}
		} else {
			achi.accumulation[key]+=val;
		}
	}

	/// <summary>
	/// Loads the achievements from profile.
	/// </summary>
	/// <returns>The achievements.</returns>
	/// <param name="profile">Profile.</param>
	static Dictionary<string, Achieve> LoadAchievements(string profile) {

		Debug.Log("LoadAchieve()->LoadProgress()");
		return HeroItems.LoadProgress(profile).achievements;
	}

	/// <summary>
	/// Saves the achievements.
	/// </summary>
	public static void SaveAchievements() {
		Debug.Log("SaveAchieve()->");
		HeroItems.SaveProgress();
	}

	public static Dictionary<string, Achieve> LoadFromData(ref int index, byte[] data) {
		int count = Serializer.GetInt(ref index, data);
		Dictionary<string, Achieve> res = new Dictionary<string, Achieve>(count + 4);
		for(int i=0;i<count;++i) {
			string name = Serializer.GetString(ref index, data);
			res.Add(name, Achieve.LoadAchieve(name, ref index, data));
		}
		return res;
	}

	public static void SerializeAchievements(System.IO.Stream stream) {
		Serializer.SerializeInt(current.Count, stream);
		foreach (var item in current) {
			Serializer.SerializeString(item.Key, stream);
			item.Value.Serialize(stream);
		}
	}
}
