/*
 * Waits waitTime seconds after Start, then plays mmStart and queues mmLoop after it.
 */
using UnityEngine;
using System.Collections;

public class mmPlay : MonoBehaviour {

    public float waitTime = 2.0f;
    
    void Start () {
        StartCoroutine(PlayAfterWait());
	}

    IEnumerator PlayAfterWait()
    {
        // 指定時間のウエイト
        yield return new WaitForSeconds(waitTime);
        animation.Play("mmStart");
        // The queued clip starts once mmStart finishes.
        animation.PlayQueued("mmLoop");
    }
	
	void Update () {
	
	}
}
