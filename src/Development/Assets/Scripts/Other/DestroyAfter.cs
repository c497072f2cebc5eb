using UnityEngine;

public class DestroyAfter : MonoBehaviour {

	public float afterTime = 2.0f;

	// Use this for initialization
	void Start () {
		Destroy(gameObject, afterTime);
	}
}
