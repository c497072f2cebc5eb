/*
 * On start, lets the legacy particle emitter run for afterTime seconds, then turns its emission
 * off.
 */
using UnityEngine;
using System.Collections;

public class StopEmittionAfter : MonoBehaviour
{
	public float afterTime = 1;

	// Use this for initialization
	void Start ()
	{
		StartCoroutine(StopEmittion());
	}

	IEnumerator StopEmittion ()
	{
		yield return new WaitForSeconds(afterTime);
		particleEmitter.emit = false;
	}
}
