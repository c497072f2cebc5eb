/*
 * Logs a warning naming the object whenever it is destroyed.
 */
using UnityEngine;

public class PrintOnDestroy : MonoBehaviour
{
	void OnDestroy ()
	{
		Debug.LogWarning(this.name+" has bin destroyed!");
	}
}
