/*
 * A support unit that gives allied units a defence shield equal to its damage plus any buff it
 * received, multiplied by Global.criticalCoef on a critical roll. A unit qualifies only while 1.5
 * times its current shield is below the uncritical shield amount. Each target's shield is
 * overwritten, not added to, and the hit, labels and blink play whenever a target is found. Only a
 * player-team buffer moves startTime forward by hitTime.
 */
using UnityEngine;

public class BufferDefence : Unit
{
	static string lng_shieldCrit = ClientSQL.GetTranslate("Супер ЩИТ");
	static string lng_bufferParams = ClientSQL.GetTranslate("Здоровье") +
		"\n+" + ClientSQL.GetTranslate("Щит") + "\n" +
			ClientSQL.GetTranslate("Защита") + "\n" +
				ClientSQL.GetTranslate("Скорость");

	protected override void Start ()
	{
		base.Start ();
		
		lastBlinkOnHit = Global.activeObj.blinkOnBuff;
	}
	
	protected override void LoadRangeTexture ()
	{
		base.LoadRangeTexture ();
		
		damageStyle = Defaults.instance.gameSkin.GetStyle("ProgressPurple");
	}
	
	protected override void Reset ()
	{
		base.Reset ();
		attackType = AttackTypes.FwdPointFirst;
	}
	
	protected override string GetParamsText ()
	{
		return lng_bufferParams;
	}
	
	protected override bool CheckTargetCommand (Tile target)
	{
		if (target is Unit && target.team == team && target.gameObject.activeSelf)
		{
			Unit unit = target as Unit;
			// With damage 30 and no buff, shield 19 qualifies (28.5 < 30) but shield 20 does not
			// (30 is not below 30).
			return unit.isUnitDesrc && unit.defenceShield * 1.5f < damage + damageBuff;
		}
		
		return false;
	}
	
	public override void Attack (out int deadCount, ref float startTime)
	{
		deadCount = 0;
		
		if (team != capturedFrom || paralizeTurns > 0)
			return;
		
		activeTargets = STFunctions[attackType](this);
		
		if (activeTargets.Count > 0)
		{
			ShowHitOnActiveTargets(startTime);

			float addDamage = damage + damageBuff;
			bool isCrit = false;
			if (Random.Range(0, 100) < critical)
			{
				isCrit = true;
				addDamage *= Global.criticalCoef;
				
				SoundMaster.PlayEffectAfter(startTime - Time.time, Global.activeObj.soundCritical, objectRenderer.transform.position);
				GUIDamageLabel.ShowDamage(objectRenderer.transform, startTime - Time.time, lng_shieldCrit, Global.activeObj.gameSkin.GetStyle("CritLabel"));
			}
			
			foreach (Unit unit in activeTargets)
			{
				// Assignment replaces any existing shield.
				unit.defenceShield = addDamage;
				GUIDamageLabel.ShowDamage(unit.objectRender.transform, startTime + hitTime - Time.time, ((int)addDamage).ToString() + (isCrit ? "!" : string.Empty), Global.activeObj.gameSkin.GetStyle("BuffLabel"));
				
				unit.StartCoroutine(unit.ShowBlinkAfter(startTime - Time.time + hitTime * 0.5f, lastBlinkOnHit));
			}
			
			if (team == TeamTypes.Player)
				startTime += hitTime;
		}
		
		// The buff this unit received is used up after the shield pass.
		damageBuff = 0;
	}
}
