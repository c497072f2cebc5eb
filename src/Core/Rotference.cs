using UnityEngine;

public struct Rotference {
	public Quaternion startRot;
	public Quaternion endRot;
	public float delta;
	public float timeToRotate;
	public Rotference (Quaternion startRot, Quaternion endRot, float timeToRotate) {
		this.startRot = startRot;
		this.endRot = endRot;
		this.timeToRotate=timeToRotate;
		delta=0;
		}
	public	float timePart {
		get {return delta / timeToRotate;}
		}
	}
