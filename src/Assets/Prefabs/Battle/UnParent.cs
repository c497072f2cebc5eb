/*
 * Detaches the object from its parent at Awake so it moves independently.
 */
using UnityEngine;

public class UnParent : MonoBehaviour {

    //trail用

     void Awake()
    {
        transform.parent = null;
    }
	
}
