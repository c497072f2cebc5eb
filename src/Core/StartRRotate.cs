/*
 * On start, gives the object a random world-space yaw between 0 and 360 degrees.
 */
using UnityEngine;

public class StartRRotate : MonoBehaviour
{
	void Start ()
	{
		transform.Rotate(Vector3.up, Random.Range(0f,360f), Space.World);
	}
}
