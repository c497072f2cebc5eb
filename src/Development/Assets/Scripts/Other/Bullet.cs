/*
 * Flies a copy of a bullet prefab straight between two points over a time span measured on
 * Time.time.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {
	public Vector3 startPos;
	public Vector3 endPos;
	public float startTime;
	public float totalTime;

	void Update() {
		// Lerp clamps the fraction, so the bullet waits at startPos before startTime and rests at
		// endPos once it arrives.
		transform.position = Vector3.Lerp( startPos, endPos, ( Time.time - startTime ) / totalTime );
	}

	public static void CreateBullet(Transform bulletTrans, float startTime, Vector3 startPos, float endTime, Vector3 endPos) {
		bulletTrans = Instantiate( bulletTrans, startPos, Quaternion.LookRotation( endPos - startPos ) ) as Transform;
		Bullet b = bulletTrans.gameObject.AddComponent<Bullet>();
		b.startPos = startPos;
		b.endPos = endPos;
		b.startTime = startTime;
		b.totalTime = endTime - startTime;
	} 
}
