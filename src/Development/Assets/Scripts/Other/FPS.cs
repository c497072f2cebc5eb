/*
 * Measures each frame's real duration in Update, keeps a smoothed average of it, and tracks the
 * longest frame, which a coroutine publishes and resets every second; OnGUI draws fps, average and
 * max in milliseconds.
 */
using UnityEngine;
using System.Collections;

public class FPS : MonoBehaviour {

	static float fps;
	static float max;
	static float avarage=5;

	float lastFrame;
	float localMax;
	float lastRealtime;

	void Start() {
		lastRealtime = Time.realtimeSinceStartup;
		StartCoroutine(UpdateMax());
	}

	void Update() {
		lastFrame = Time.realtimeSinceStartup - lastRealtime;
		lastRealtime = Time.realtimeSinceStartup;
		// Each new frame counts for 5%, so the starting value of 5 seconds decays over roughly a
		// hundred frames.
		avarage = avarage * 0.95f + lastFrame * 0.05f;
		fps = 1/avarage;
		if( localMax < lastFrame ) {
			localMax = lastFrame;
		}
	}

	IEnumerator UpdateMax() {
		while( true ) {
			yield return new WaitForSeconds( 1 );
			max = localMax;
			localMax = 0;
		}
	}

	void OnGUI() {
		GUI.Label( new Rect( 0, 0, 260, 30 ), "fps:"+fps.ToString("0.0")+" frame:"+(avarage*1000).ToString("0.0")+"ms max:"+(max*1000).ToString("0.0")+"ms" );
	}
}
