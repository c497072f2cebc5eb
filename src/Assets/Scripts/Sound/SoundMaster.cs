/*
 * Owns one persistent GameObject with three AudioSources: looping music, looping ambience and UI
 * sounds. The static initializer creates it and it survives scene loads. Volumes come from config
 * at startup. Switching music or ambience runs a named coroutine that fades the old clip out
 * before starting the new one. Positional effects spawn temporary objects that destroy themselves
 * after the clip, and a shared table of start times quietens rapid repeats of the same clip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundMaster : MonoBehaviour {
	/// <summary>
	/// 3D effects fade linearly from 20 to 70 units.
	/// </summary>
	static	float min3DDistance= 20f;
	static	float max3DDistance= 70f;
	static	float minTimeBeforeReplay=0.05f;
	/// <summary>
	/// UI sounds play at 70% of the effects volume.
	/// </summary>
	static	float volume3DTo2D=0.7f;

	public static SoundMaster activeObj = CreateInstance();
	static float _musicVolume = float.Parse(ClientSQL.GetConfigParam("musicVolume"));
	public static float EffectsVolume = float.Parse(ClientSQL.GetConfigParam("sfxVolume"));
	static	float _ambienceVolume = float.Parse(ClientSQL.GetConfigParam("ambienceVolume"));
	public AudioSource MusicSource;
	public AudioSource AmbienceSource;
	public AudioSource UISource;

	static Dictionary<string, float> lastFxStart = new Dictionary<string, float>();
	static SoundMaster CreateInstance() {
		GameObject go = new GameObject("SoundMaster");
		DontDestroyOnLoad(go);
		SoundMaster sm = go.AddComponent<SoundMaster>();
		sm.MusicSource = go.AddComponent<AudioSource>();
		sm.MusicSource.loop = true;
		sm.MusicSource.clip = Defaults.instance.soundSilent;
		sm.AmbienceSource = go.AddComponent<AudioSource>();
		sm.AmbienceSource.loop = true;
		sm.AmbienceSource.clip = Defaults.instance.soundSilent;
		sm.UISource = go.AddComponent<AudioSource>();
		return sm;
		}

	public static float MusicVolume {
		get { return _musicVolume; }
		set { _musicVolume = value; activeObj.MusicSource.volume = value; }
	}
	public static float AmbienceVolume {
		get { return _ambienceVolume; }
		// Acts only on a real change, and also sets every object tagged AudioAmbience.
		set { if (_ambienceVolume!=value) {
			_ambienceVolume = value;
			activeObj.AmbienceSource.volume = _ambienceVolume;
			GameObject[] swooshAudio= GameObject.FindGameObjectsWithTag("AudioAmbience");				
			foreach (GameObject curGO in swooshAudio) {
				curGO.audio.volume=value;
					}
			} }
	}
	public static void PlayMusic(AudioClip newClip) {
		// Stopping by name first keeps a single fade running on the music source; this needs the
		// string form of StartCoroutine.
		activeObj.StopCoroutine("UpdateMusicAudio");
		activeObj.StartCoroutine("UpdateMusicAudio", newClip);
		}
public static void PauseMusic() {
	activeObj.MusicSource.Pause();
	}
	public static void PlayAmbience(AudioClip newClip) {
		activeObj.StopCoroutine("UpdateAmbienceAudio");
		activeObj.StartCoroutine("UpdateAmbienceAudio", newClip);
	}
	public static void PlayUISound(AudioClip[] clips) {
		PlayUISound(clips[Random.Range(0,clips.Length)]);
	}
	public static void PlayUISound(AudioClip newClip) {
		activeObj.UISource.volume=EffectsVolume*volume3DTo2D;
		activeObj.UISource.clip = newClip;
		activeObj.UISource.Play();
	}

	 IEnumerator UpdateMusicAudio(AudioClip clip) {
		return UpdateSourceAudio(activeObj.MusicSource,clip,MusicVolume);
	 }
	 IEnumerator UpdateAmbienceAudio(AudioClip clip) {
		return UpdateSourceAudio(activeObj.AmbienceSource,clip,AmbienceVolume);
	 }
	/// <summary>
	/// If the clip is the same, a stopped source is only resumed and its volume is kept. Otherwise
	/// the volume drops by 0.1 every 0.05 real seconds (the wait is scaled by timeScale), about
	/// nine steps from 1.0. The new clip then starts at full endVolume with no fade-in.
	/// </summary>
	static IEnumerator UpdateSourceAudio(AudioSource source, AudioClip clip, float endVolume) {
		if (source.clip == clip) {
			if (!source.isPlaying) source.Play();
			yield return null;
			}
		else {
			if (source.isPlaying) {
				while (source.volume>0.1f) {
					source.volume-=0.1f;
					yield return new WaitForSeconds(0.05f*Time.timeScale);
					}
				}
			source.Stop();
			source.clip = clip;
			source.volume = endVolume;
			source.Play();
				}
		}

	public static AudioSource PlayEffectAfter(float waitTime, AudioClip[] clips, Vector3 position) {
		return PlayEffectAfter(waitTime, clips[Random.Range(0,clips.Length)], position);
		}
	public static AudioSource PlayEffectAfter(float waitTime, AudioClip clip, Vector3 position) {
		GameObject tempGO = new GameObject("One_shot_audio_effect");
		tempGO.transform.position = position;
		AudioSource aSource = tempGO.AddComponent<AudioSource>();
		aSource.clip = clip;
		aSource.loop = false;
		aSource.volume = EffectsVolume;
		aSource.minDistance = min3DDistance;
		aSource.maxDistance = max3DDistance;
		aSource.rolloffMode = AudioRolloffMode.Linear;
		if (waitTime <= 0) {
			PlayNowIfNotPlayed(aSource);
			// The temporary object lives for the clip length plus one second.
			Destroy (tempGO, clip.length+1);
		} else {
			aSource.Stop();
			// The delay coroutine runs on a component of the temporary object, so it ends when
			// that object is destroyed.
			tempGO.AddComponent<SoundMaster>().StartCoroutine(PlayAfter(waitTime,aSource));
			Destroy (tempGO, clip.length+waitTime+1);
			}
		return aSource;
		}
static IEnumerator PlayAfter(float waitTime, AudioSource source) {
	yield return new WaitForSeconds(waitTime);
	PlayNowIfNotPlayed(source);
}
public static void PlayNowIfNotPlayed(AudioSource source) {
	float lastPlayTime;
	// If the same clip name started less than 0.05 real seconds ago, this copy plays at 30%
	// volume. Every play refreshes the timestamp.
	if (lastFxStart.TryGetValue(source.clip.name,out lastPlayTime) && Time.realtimeSinceStartup-lastPlayTime<minTimeBeforeReplay) {source.volume*=0.3f;}
		source.Play ();
	lastFxStart[source.clip.name]=Time.realtimeSinceStartup;
}
}
