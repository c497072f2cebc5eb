// The turn effects' prefabs and parts (a TurnEffect acts every turn and is saved with it): the fire line of Pursuit,
// the sea monster and bubbles of MarineStorm, the shells and crewed mortars of ArtilleryAttack, the rocks of Collapse,
// the lightning of LightningBolts. Each effect acts in a level of its own (Level4_1 to Level4_4, Level5_1).
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The squad at the foot of the column (rows 4 and 5), an hourglass (TurnBack) on the hero's first step.</summary>
	static void Squad()
	{
		PlaceTriger("Consume2TurnBack", 5, 6);
		Place("Hero", 5, 5);
		Place("Dwarf", 4, 5);
		Place("Dwarf", 6, 5);
		Place("DwarfArcher", 5, 4);
		Place("DwarfHealer", 4, 4);
	}

	/// <summary>The ArtilleryAttack that every mortar shoots through (the crewed Mortar units and the boss's), with its
	/// own mortars (children named "mortire", with a body and the crew's head) at the given points. Its shells hurt their
	/// cell and the four around it.</summary>
	public static ArtilleryAttack Artillery(float damageCenter, float damageSplash, params Vector3[] mortires)
	{
		ArtilleryAttack artillery = new GameObject("Artillery").AddComponent<ArtilleryAttack>();
		artillery.damageCenter = damageCenter;
		artillery.damageSplash = damageSplash;
		artillery.attackArea = new[] { new Vector2(1, 0), new Vector2(-1, 0), new Vector2(0, 1), new Vector2(0, -1) };
		artillery.bulletShadow = Prefabs.Get("Prefabs/BulletShadow");
		artillery.bulletObjs = new[] { Prefabs.Get("Prefabs/Bullet") };
		artillery.bombEffect = artillery.shotEffect = Prefabs.Get("Prefabs/EffectCritical");
		artillery.soundBombEffect = Prefabs.Sound("bomb");
		artillery.soundShotEffect = Prefabs.Sound("shot");
		artillery.aniShot = Prefabs.Clip("aniShot", 0.5f);
		artillery.aniPrepared = Prefabs.Clip("aniPrepared", 0.5f);
		artillery.aniWait = Prefabs.Clip("aniWait", 2);
		foreach (Vector3 p in mortires)
		{
			GameObject mortire = Prefabs.Quad("mortire", artillery.transform);
			mortire.transform.position = p;
			Prefabs.Quad("body", mortire.transform);
			Prefabs.Obj("OrcHeadPos", mortire.transform).transform.localPosition = new Vector3(0, 1, 0);
		}
		return artillery;
	}
}

public static partial class Prefabs
{
	static void TurnEffects()
	{
		Asset("PursuitFire", o => Quad("fire", o.transform));
		foreach (string effect in new[] { "EffectBubbles", "EffectRockFall", "EffectRockBurst", "EffectLightning" })
			Asset(effect, o => o.AddComponent<DestroyAfter>());
		Asset("RockShadow", o => o.AddComponent<MeshRenderer>());
		UnitPrefab<Unit>("Crab", TeamTypes.Enemy1, u => Stats(u, 40, 12, 5, AttackTypes.Point, 1, AITypes.Attack).defence = 10);
		UnitPrefab<Unit>("LiveRock", TeamTypes.Enemy1, u => Stats(u, 120, 25, 2, AttackTypes.Point, 1, AITypes.Attack).defence = 30);
	}
}
