/*
 * On start, waits waitTime seconds, then plays the assigned clip by name on the object's Animation
 * component.
 */
using UnityEngine;
using System.Collections;

public class PlayAnimationAfter : MonoBehaviour
{
	public AnimationClip clip;
	
	public float waitTime = 0.5f;
	
	// Use this for initialization
	void Start ()
	{
		StartCoroutine(PlayAfter(waitTime));
	}

	IEnumerator PlayAfter (float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		animation.Play(clip.name);
	}
}
