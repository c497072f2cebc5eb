/*
 * Mortire subclass with normal enemy shooting emptied. Its attack runs only while Engine.isBoss,
 * and BossShoot aims an artillery strike near a random player unit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//MortireBoss
public class MortireBoss : Mortire {
	
	protected override void EnemyShoot() {
		
	}
	
	public override void Attack (out int deadCount, ref float startTime)
	{
		if (Engine.isBoss) {
			base.Attack (out deadCount, ref startTime);
		} else {
			deadCount = 0;
		}
	}
	
	public void BossShoot() {
		if (ArtilleryAttack.instance is ArtilleryAttack) {
			// Engine.playerUnits must be non-empty; the int Random.Range upper bound is exclusive,
			// so the offset is -1 to 1 per axis.
			Vector2 bombPlace = Engine.playerUnits[Random.Range(0, Engine.playerUnits.Count)].pos;
			bombPlace += new Vector2(Random.Range(-1, 2), Random.Range(-1, 2));
			// Only x is clamped, to 1..width.
			bombPlace.x = Mathf.Clamp(bombPlace.x, 1, Engine.activeObject.width);
			StartCoroutine(AddTargetAfter(0.8f, bombPlace));
			ShowShoot();
		}
	}
	
	IEnumerator AddTargetAfter(float after, Vector2 target) {
		yield return new WaitForSeconds(after);
		ArtilleryAttack.instance.ShootAt(target);
	}
}
