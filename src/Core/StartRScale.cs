/*
 * On start, scales each axis by its own random factor in [min, max], then divides a child named
 * ceil's y scale by the parent's, so a y of 1.25 gives the child 0.8.
 */
using UnityEngine;

public class StartRScale : MonoBehaviour {

	public float min = 0.7f;
	public float max = 1.3f;

	// Use this for initialization
	void Start ()
	{
		transform.localScale = new Vector3(Random.Range(min, max), Random.Range(min, max), Random.Range(min, max));
		Transform _ceil = transform.FindChild("ceil");
		if (_ceil)
			_ceil.localScale = new Vector3(1, 1/transform.localScale.y, 1);
	}
}
