/*
 * Gives a unit an optional blast on knockout. When its life reaches zero and damageOnKnockout is
 * positive, InputDamage turns the unit into a range-1 all-around attacker with no effect or sound
 * and calls Attack on its neighbours. Attack moves the passed start time to when the slowest
 * target finished taking damage. The renderer is hidden at the base death time, and the object is
 * destroyed at the later of that time and the blast's end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Kamikadze : Unit
{
	public float damageOnKnockout = 0f;
	
	protected override bool CheckTargetCommand(Tile target)
	{
		// Only living units can be chosen as targets; other tiles and units at zero life are
		// refused.
		return target is Unit && (target as Unit).life > 0;
	}
		
	public override float InputDamage(float inputDamage, DamageTypes inputDamageType, float startTime, bool isCrit)
	{
		print("Input Damage " + inputDamage);
		float destroyOn = base.InputDamage(inputDamage, inputDamageType, startTime, isCrit);
		float destroyOnIdle = startTime + aniDeath.length;	
		
		if (life <= 0){
			if (damageOnKnockout > 0){
				damage = damageOnKnockout;
				attackType = AttackTypes.AllAround;
				hitRange = 1;
				effectAttack = null;
				soundsAttack = new AudioClip[0];
				int deadCount;
				// Attack pushes destroyOnIdle to the latest end of damage among the neighbours; a
				// neighbour of this same type may set off its own blast in turn.
				Attack(out deadCount, ref destroyOnIdle);
			}

			StartCoroutine(HideRenderAfter(destroyOn - Time.time));
			
			destroyOn = Mathf.Max(destroyOnIdle, destroyOn);
			print(name + " destroyOn " + destroyOn);
			Destroy(gameObject, destroyOn - Time.time + Time.deltaTime);
		}
		return destroyOn;
	}
	
	IEnumerator HideRenderAfter(float waitTime){
		yield return new WaitForSeconds(waitTime);
		objectRenderer.enabled = false;
	}
	
	/// <summary>
	/// Left empty, so the base class's second death step does nothing for this unit.
	/// </summary>
	protected override void ShowDeath2(TimePoint timePoint)
	{
	}

	public override void Attack (out int deadCount, ref float startTime)
	{
		deadCount = 0;
		// This early return also skips the damageBuff reset at the end.
		if (team != capturedFrom || paralizeTurns > 0) {
			return;
		}
		activeTargets = Unit.STFunctions [attackType] (this);
		if (activeTargets.Count > 0) {
			ShowHitOnActiveTargets(startTime);
			float hitDamage = damage + damageBuff;		
			bool isCrit = false;
			// The integer Random.Range excludes 100, so critical is a percent chance: 25 means 25
			// of 100 rolls.
			if (Random.Range(0, 100) < critical){
				isCrit = true;
				hitDamage *= Global.criticalCoef;
				
				SoundMaster.PlayEffectAfter(startTime - Time.time, Global.activeObj.soundCritical, objectRenderer.transform.position);
				foreach (Unit u in activeTargets){
					u.StartCoroutine(u.ShowEffectAfter(startTime - Time.time, Global.activeObj.effectCritical));
				}
				GUIDamageLabel.ShowDamage(objectRenderer.transform, startTime - Time.time, Unit.lng_crit, Global.activeObj.gameSkin.GetStyle("CritLabel"));
				lastBlinkOnHit = Global.activeObj.blinkOnCrit;
			} else {
				lastBlinkOnHit = Global.activeObj.blinkOnHit;
			}
			
			float gainExp = 0;
			float destroyOn = 0;
			float endDamageOnTime = 0;
			
			bool isDamaging = team == TeamTypes.Player;
			
			foreach (Unit u in activeTargets)
			{
                isDamaging |= u.team == TeamTypes.Player;
				destroyOn = u.InputDamage(hitDamage, damageType, startTime, isCrit);
			
				destroyOn = Mathf.Max(destroyOn, startTime + hitTime);
			
				if (effectAttack != null){
					u.StartCoroutine(u.ShowEffectAfter(startTime - Time.time + 0.5f * hitTime, effectAttack));
				}
				
				if (u.life <= 0) {
					deadCount++;
					if (team == TeamTypes.Player && u.ExpCoefForUnit != 0) {
						// Example: expGainForEnemy 100 times ExpCoefForUnit 1.5 gives 150; this
						// unit gets 30 (20%), and each unit in Engine.playerUnits gets 150.
						gainExp = Engine.activeObject.expGainForEnemy * u.ExpCoefForUnit;
						AddExp(gainExp * 0.2f, u.level, startTime - Time.time + hitTime);
						
						foreach (Unit p in Engine.playerUnits) {
							p.AddExp(gainExp, u.level, startTime - Time.time + hitTime);
						}
						Achievements.AddAchieve("Knockouts", 1);
					}
				}
				endDamageOnTime = Mathf.Max(endDamageOnTime, destroyOn);
			}
			startTime = endDamageOnTime;
		}
		damageBuff = 0;
	}
}
