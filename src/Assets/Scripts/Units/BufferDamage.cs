/*
 * A support unit that, instead of dealing damage, gives its damage plus any buff it received to
 * allied units as their damageBuff. Targets must be active units of the same team that are not
 * buffers themselves. The buff is reduced for area attackers and scaled by range for line
 * attackers. The hit animation, labels and blink play only when the first target differs from the
 * last unit buffed on the previous call, which is kept in myLastTarget. It skips everything when
 * team differs from capturedFrom or it is paralysed.
 */
using UnityEngine;

public class BufferDamage : Unit
{
	static string lng_powerCrit = ClientSQL.GetTranslate("Супер CИЛА");
	static string lng_bufferParams = ClientSQL.GetTranslate("Здоровье") +
		"\n+" + ClientSQL.GetTranslate("Атака") + "\n" +
			ClientSQL.GetTranslate("Защита") + "\n" +
				ClientSQL.GetTranslate("Скорость");
	
	protected override void Start ()
	{
		lastBlinkOnHit = Global.activeObj.blinkOnBuff;
		
		base.Start ();
	}
	
	protected override void LoadRangeTexture ()
	{
		base.LoadRangeTexture ();
		damageStyle = Defaults.instance.gameSkin.GetStyle("ProgressPurple");
	}
	
	protected override void Reset ()
	{
		base.Reset ();
		attackType = AttackTypes.FwdPointInit;
	}
	
	protected override string GetParamsText ()
	{
		return lng_bufferParams;
	}
	
	protected override bool CheckTargetCommand (Tile target)
	{
		return target is Unit 
				&& target.team == team 
				&& target.gameObject.activeSelf 
				&& !(target is BufferTurn) 
				&& !(target is BufferDefence)
				&& !(target is BufferDamage);
	}
	
	/// <summary>
	/// Last unit buffed on the previous Attack; compared with the first current target to detect a
	/// change.
	/// </summary>
	Unit myLastTarget;

	public override void Attack (out int deadCount, ref float startTime)
	{
		deadCount = 0;
		
		if (team != capturedFrom || paralizeTurns > 0)
			return;
		
		activeTargets = STFunctions[attackType](this);

		if (activeTargets.Count > 0)
		{
			bool isNewTarget = false;

			if (activeTargets[0] != myLastTarget)
			{
				isNewTarget = true;
				ShowHitOnActiveTargets(startTime);
			}

			float addDamage = damage + damageBuff;
			bool isCrit = false;
			// critical is a percentage: with critical 25, rolls 0..24 of 0..99 pass.
			if (Random.Range(0, 100) < critical)
			{
				isCrit = true;
				addDamage *= Global.criticalCoef;
				
				SoundMaster.PlayEffectAfter(startTime - Time.time, Global.activeObj.soundCritical, objectRenderer.transform.position);
				GUIDamageLabel.ShowDamage(objectRenderer.transform, startTime - Time.time, lng_powerCrit, Global.activeObj.gameSkin.GetStyle("CritLabel"));
			}

			foreach (Unit unit in activeTargets)
			{
				unit.damageBuff = addDamage;

				// Explosion9 and HealExplosion9 attackers receive 20% of the buff, Cross5 and
				// HealCross5 ones 50%.
				if (unit.attackType == AttackTypes.Explosion9)
					unit.damageBuff *= 0.2f;
				
				if (unit.attackType == AttackTypes.HealExplosion9)
					unit.damageBuff *= 0.2f;
				
				if (unit.attackType == AttackTypes.Cross5)
					unit.damageBuff *= 0.5f;
				
				if (unit.attackType == AttackTypes.HealCross5)
					unit.damageBuff *= 0.5f;
				
				// Line attackers get 1.5 / hitRange of it: hitRange 3 gives half.
				if (unit.attackType == AttackTypes.Line)
					unit.damageBuff *= 1.5f / unit.hitRange;
				
				if (isNewTarget)
				{
					GUIDamageLabel.ShowDamage(unit.objectRender.transform, startTime + hitTime - Time.time, ((int)unit.damageBuff).ToString() + (isCrit ? "!" : string.Empty), Global.activeObj.gameSkin.GetStyle("BuffLabel"));
					
					unit.StartCoroutine(unit.ShowBlinkAfter(startTime - Time.time + hitTime * 0.5f, lastBlinkOnHit));
				}

				myLastTarget = unit;
			}

			// The timeline advances only for a new target on the player's team.
			if (isNewTarget && team == TeamTypes.Player)
				startTime += hitTime;
		}
		else
			myLastTarget = null;

		// The buff this unit received is used up whether or not anyone was buffed.
		damageBuff = 0;
	}
}
