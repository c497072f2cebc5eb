/*
 * Makes a unit that acts once a player unit is its point target. Attack counts the unit itself as
 * knocked out, adds its death animation length to the time and hands out loot. Loot comes from the
 * unit's own drop table when HeroItems.CheckTreasure allows it, and otherwise from the engine's
 * table. ShowDeath plays the sound, animation and effect, then queues ShowDeath2 for when the
 * death animation ends.
 */
using UnityEngine;

//Treasure
public class Treasure : Unit {
	
	protected override bool CheckTargetCommand(Tile target)
	{
		return (target is Unit && target.gameObject.activeSelf && target.team == TeamTypes.Player);
	}
	
	public override void Attack (out int deadCount, ref float startTime)
	{
		deadCount = 0;
		activeTargets = Unit.STFunctions[AttackTypes.Point](this);
	
		if (activeTargets.Count > 0)		
		{
			RemoveNowDeathOn(startTime);
			
			startTime += objectRenderer.animation["aniDeath"].length;
			deadCount ++;
			if (HeroItems.CheckTreasure(this)) {
				if (dropChance.dropItems != null && dropChance.dropItems.Length > 0) {
					Transform itm = dropChance.DiceItem();
					// Items go through HeroItems.UpdateItem, and if that refuses, a drop from the
					// engine's table is spawned instead; other prefabs are spawned as they are.
					if (itm.gameObject.GetComponent<Item>() != null) {
						if (!HeroItems.UpdateItem(itm.name, (int)Global.difficultLevel)) {
							Transform nitm = Engine.activeObject.dropChance.DiceItem();
							// Setting the name to the prefab's name drops the "(Clone)" suffix
							// that Unity adds.
							Instantiate(nitm, transform.position, nitm.rotation).name = nitm.name; //Добыча
						}
					} else {
						Instantiate(itm, transform.position, itm.rotation).name = itm.name;
					}
				} else {
					HeroItems.GetRandomItem((int)Global.difficultLevel);
				}
			} else {
				Transform nitm = Engine.activeObject.dropChance.DiceItem();
				Instantiate(nitm, transform.position, nitm.rotation).name = nitm.name; //Добыча
			}
		}
	}
	
	public override void ShowDeath(TimePoint timePoint)
	{
		if (soundsKnockout.Length > 0) {
			SoundMaster.PlayEffectAfter(0, soundsKnockout, unitCenter);
		}		
		
		objectRenderer.animation.CrossFade("aniDeath");
		
		if (effectKnockout)
		{
			Transform fx = (Transform)Instantiate(effectKnockout, objectRenderer.transform.position, effectKnockout.rotation);
			fx.rotation *= Quaternion.FromToRotation(startObjectDirection, objectRenderer.transform.forward);
		}
		
		TimeLine.AddPoint(timePoint.time + aniDeath.length, new TimeLineFuction(ShowDeath2));	
	}
}
