/*
 * Destroys its object once Engine.turnNumber has risen by turns, checked every 0.2 seconds by a
 * coroutine started in Start.
 */
using UnityEngine;
using System.Collections;

public class DestroyAfterTurns : MonoBehaviour {

	public int turns = 1;

	private int lastTurnNumber;

	// Use this for initialization
	void Start () {
		lastTurnNumber = Engine.turnNumber;
		StartCoroutine(CalcTurns());
	}

	IEnumerator CalcTurns() {
		while (turns > 0) {
			yield return new WaitForSeconds(0.2f);
			if (lastTurnNumber < Engine.turnNumber) {
				// Subtracts the whole jump, so several turns passing between checks count at once.
				turns -= Engine.turnNumber - lastTurnNumber;
				lastTurnNumber = Engine.turnNumber;
			}
		}
		Destroy(gameObject);
	}
}
