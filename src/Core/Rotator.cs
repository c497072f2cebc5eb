using UnityEngine;

public class Rotator : MonoBehaviour {

	public float rotSpeed = 45;
	public Vector3 axis = Vector3.up;
	public Space space = Space.Self;
	
	// Update is called once per frame
	void Update ()
	{
		this.transform.Rotate(this.axis, this.rotSpeed*Time.deltaTime, this.space);
	}
}
