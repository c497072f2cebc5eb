/*
 * A support unit that makes allied units attack again immediately. Targets are active same-team
 * units, other than damage and defence buffers, that have isUnitDesrc set and whose own attack
 * currently finds at least one target. Each target's Attack runs with the shared waitTime, so
 * their attacks follow this unit's hit and their kills add to deadCount.
 */
using UnityEngine;

public class BufferTurn : Unit
{
	static string lng_bufferParams = ClientSQL.GetTranslate("Здоровье") +
		"\n+" + ClientSQL.GetTranslate("Ход") + "\n" +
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
		attackType = AttackTypes.FwdPointFirst;
	}
	
	protected override string GetParamsText ()
	{
		return lng_bufferParams;
	}
	
	protected override bool CheckTargetCommand (Tile target)
	{
		if (target is Unit && target.team == team && target.gameObject.activeSelf && !(target is BufferDamage) && !(target is BufferDefence))
		{
			Unit unit = target as Unit;
			// Runs the target's own targeting so allies with nothing to hit are skipped.
			return unit.isUnitDesrc && STFunctions[unit.attackType](unit).Count > 0;
		}
		
		return false;
	}
	
	public override void Attack (out int deadCount, ref float waitTime)
	{
		deadCount = 0;
		
		if (team != capturedFrom || paralizeTurns > 0)
			return;
		
		activeTargets = STFunctions[attackType](this);
		
		if (activeTargets.Count > 0)
		{
			ShowHitOnActiveTargets(waitTime);
			// waitTime moves past this hit before the chained attacks, for any team.
			waitTime += hitTime;

			int plusDeads;
			foreach (Unit unit in activeTargets)
			{
				unit.Attack(out plusDeads, ref waitTime);
				deadCount += plusDeads;
			}
		}
	}
}
