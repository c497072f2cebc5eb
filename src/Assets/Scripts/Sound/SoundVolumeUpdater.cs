using UnityEngine;

public class SoundVolumeUpdater : MonoBehaviour {

	// This script tags ambient objects in the scene as "AudioAmbience"
	// and sets the volume on the ambient track as read from the SoundMaster

	void Start () {
		gameObject.tag = "AudioAmbience";
		
		// Set the volume on the ambient audio source as specified in the SoundMaster
		
		audio.volume = SoundMaster.AmbienceVolume;
	}
}
