// The scene Level4_4, the collapsing cave: rocks fall (Collapse), more each turn; their shadows mark the cells a turn
// ahead, a rock that lands on a free cell blocks it (a live one later on), one that lands on a unit hurts it.
using UnityEngine;

public static partial class Scenes
{
	public static void Level4_4()
	{
		Battle(4);
		Squad();
		Place("Goblin", 6, 10);
		Place("GoblinArcher", 3, 13);
		Collapse collapse = new GameObject("Collapse").AddComponent<Collapse>();
		collapse.rockCount = 3;
		collapse.rockGrown = 0.5f;
		collapse.rockShadow = Prefabs.Get("Prefabs/RockShadow");
		collapse.rockObj = Prefabs.Get("Units/Rock");
		collapse.liveRockObj = Prefabs.Get("Units/LiveRock");
		collapse.fallEffect = Prefabs.Get("Prefabs/EffectRockFall");
		collapse.effectRockBurst = Prefabs.Get("Prefabs/EffectRockBurst");
		collapse.soundRockDown = Prefabs.Sound("rockDown");
	}
}
