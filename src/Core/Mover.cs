using UnityEngine;

public class Mover : MonoBehaviour {

	public Vector3 speed = Vector3.one;
	public Space space = Space.World;

	// Update is called once per frame
	void Update ()
	{
		this.transform.Translate(this.speed*Time.deltaTime, this.space);
	}
}
