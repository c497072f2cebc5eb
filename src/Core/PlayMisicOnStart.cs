/*
 * On start, passes any assigned music and ambience clips to SoundMaster if the object's z lies
 * within 10 of Engine.activeObject.z.
 */
using UnityEngine;

public class PlayMisicOnStart : MonoBehaviour {

	public AudioClip music;
	public AudioClip ambience;

	// Use this for initialization
	void Start ()
	{
		if (Mathf.Abs(transform.position.z - Engine.activeObject.z)<10)
		{
			if (music)
				SoundMaster.PlayMusic(music);
			if (ambience)
				SoundMaster.PlayAmbience(ambience);
		}
	}
}
