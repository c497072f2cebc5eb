using UnityEngine;

public class MoverFromTo : MonoBehaviour {
	public Vector3 fromPos;
	public Vector3 toPos;
	private float startTime;
	public float time = 1f;
	
	// Use this for initialization
	void Start () {
		this.startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		this.transform.localPosition = Vector3.Slerp(this.fromPos , this.toPos , (Time.time - this.startTime)/ this.time);
	}
}
