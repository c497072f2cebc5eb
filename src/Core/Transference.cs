/*
 * Interpolates a position from startPos to endPos over timeToMove seconds of frame time.
 */
using UnityEngine;

public struct Transference {
	public Vector3 startPos;
	public Vector3 endPos;
	public float delta;
	public float timeToMove;
	public Transference (Vector3 startPos, Vector3 endPos, float timeToMove) {
		this.startPos = startPos;
		this.endPos = endPos;
		this.timeToMove=timeToMove;
		delta=0;
		}
	public Vector3 GetPos() {
		delta += Time.deltaTime;
		// Lerp clamps the fraction, so with timeToMove 2 one second gives the midpoint and later
		// calls stay at endPos.
		return Vector3.Lerp(startPos, endPos, timePart);
		}
	public	float timePart {
		get {return delta / timeToMove;}
		}
	}
