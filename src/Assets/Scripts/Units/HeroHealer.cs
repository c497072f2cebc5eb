/*
 * Hero variant whose attack restores life to same-team units instead of damaging them. Attack gets
 * targets from Unit.STFunctions indexed by attackType, may scale healing by the critical
 * coefficient, caps each unit's gain at its missing life, and schedules labels, effects and blinks
 * relative to the shared startTime.
 */
using UnityEngine;

public class HeroHealer : Hero
{
	private static string lng_healCrit = ClientSQL.GetTranslate("Много ЖИЗНИ");
	private static string lng_healerParams = ClientSQL.GetTranslate("Здоровье") + "\n" + ClientSQL.GetTranslate("Лечение") + "\n" + ClientSQL.GetTranslate("Защита") + "\n" + ClientSQL.GetTranslate("Скорость");
	
	protected override void Start() {
		lastBlinkOnHit = Global.activeObj.blinkOnHeal;
		base.Start();
	}
	 
	protected override void LoadRangeTexture(){
		base.LoadRangeTexture();
		damageStyle = Defaults.instance.gameSkin.GetStyle("ProgressGreen");
	}
	
	protected override string GetParamsText(){
		return lng_healerParams;
	}
	
	protected override bool CheckTargetCommand(Tile target)
	{
		if (target is Unit){
			// Only active units of the same team below 99% life are valid command targets; any
			// other tile returns false.
			return target.team == team && target.gameObject.activeSelf && (target as Unit).lifePart < 0.99f;
		} 
		return false;
	}
	
	public override void Attack (out int deadCount, ref float startTime)
	{
		deadCount = 0;
		if (team != capturedFrom || paralizeTurns > 0) {
			return;
		}
		activeTargets = Unit.STFunctions [attackType] (this);
		if (activeTargets.Count > 0) {
			ShowHitOnActiveTargets(startTime);
			
			float healing = damage + damageBuff;
			
			// critical works as a percent: the int Random.Range(0, 100) yields 0–99, so critical
			// 25 scales healing in 25 of 100 outcomes.
			if (Random.Range(0, 100) < critical){
				healing *= Global.criticalCoef;
				SoundMaster.PlayEffectAfter(startTime - Time.time, Global.activeObj.soundCritical, objectRenderer.transform.position);
				GUIDamageLabel.ShowDamage(objectRenderer.transform, startTime - Time.time, lng_healCrit, Global.activeObj.gameSkin.GetStyle("CritLabel"));
			}
			
			float restored = 0;
			
			foreach (Unit u in activeTargets)
			{
				// Healing is capped at the missing life, e.g. maxLife 100, life 90 and healing 25
				// restore 10.
				restored = Mathf.Min(u.maxLife - u.life, healing);
				u.life += restored;
				
				GUIDamageLabel.ShowDamage(u.objectRender.transform, startTime + hitTime - Time.time, ((int)restored).ToString(), Global.activeObj.gameSkin.GetStyle("HealLabel"));
				if (effectAttack != null){
					u.StartCoroutine(u.ShowEffectAfter(startTime - Time.time + 0.5f * hitTime, effectAttack));
				}
				u.StartCoroutine(u.ShowBlinkAfter(startTime - Time.time + hitTime * 0.5f, lastBlinkOnHit));
			}	
			// Only player-team heals push the shared startTime forward by hitTime, delaying later
			// actions in the sequence.
			if (team == TeamTypes.Player) {
				startTime += hitTime;
			}
		}
		// The buff lasts for a single attack.
		damageBuff = 0;
		
	}
}
