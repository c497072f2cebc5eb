/*
 * A support unit that restores life to allied units instead of damaging enemies. A unit qualifies
 * only if it is active, on the same team, has isUnitDesrc set and has lifePart below 0.99. The
 * heal is damage plus any buff received, multiplied by Global.criticalCoef on a critical roll, and
 * each target gets at most its missing life. Its attack-area material is tinted green.
 */
using UnityEngine;

public class Healer : Unit
{
	static string lng_healCrit = ClientSQL.GetTranslate("Много ЖИЗНИ");
	static string lng_healerParams = ClientSQL.GetTranslate("Здоровье") +
		"\n" + ClientSQL.GetTranslate("Лечение") + "\n" +
			ClientSQL.GetTranslate("Защита") + "\n" +
				ClientSQL.GetTranslate("Скорость");

	protected override void Start ()
	{
		lastBlinkOnHit = Global.activeObj.blinkOnHeal;
		
		base.Start ();
	}
	
	protected override void LoadRangeTexture ()
	{
		base.LoadRangeTexture ();
		damageStyle = Defaults.instance.gameSkin.GetStyle("ProgressGreen");
		// Green tint keeps the alpha from AttackAreaAlpha.
		mAttackArea.SetColor("_TintColor", new Color(0.2f, 1, 0.2f, AttackAreaAlpha));
	}
	
	protected override void Reset ()
	{
		base.Reset ();
		attackType = AttackTypes.HealPoint;
	}
	
	protected override string GetParamsText ()
	{
		return lng_healerParams;
	}

	protected override bool CheckTargetCommand (Tile target)
	{
		if (target is Unit)
			return target.team == team && target.gameObject.activeSelf && target is Unit && (target as Unit).isUnitDesrc && (target as Unit).lifePart < 0.99f;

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
				GUIDamageLabel.ShowDamage(objectRenderer.transform, startTime - Time.time, lng_healCrit, Global.activeObj.gameSkin.GetStyle("CritLabel"));
			}

			float healed = 0;
			foreach (Unit unit in activeTargets)
			{
				// Capped at missing life: maxLife 100, life 90 and a heal of 25 restore 10, and
				// the label shows 10.
				healed = Mathf.Min(unit.maxLife - unit.life, addDamage);
				unit.life += healed;
				GUIDamageLabel.ShowDamage(unit.objectRender.transform, startTime + hitTime - Time.time, ((int)healed).ToString() + (isCrit ? "!" : string.Empty), Global.activeObj.gameSkin.GetStyle("HealLabel"));

				unit.StartCoroutine(unit.ShowBlinkAfter(startTime - Time.time + hitTime * 0.5f, lastBlinkOnHit));
			}
			
			// Only the player's team advances startTime by hitTime.
			if (team == TeamTypes.Player)
				startTime += hitTime;
		}

		// The buff this unit received is used up after healing.
		damageBuff = 0;
	}
}
