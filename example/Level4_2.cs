// The scene Level4_2, the shore: the sea on the left (MarineStorm, two parts of the sea) sends a wave every fourth
// turn that pushes the units on the left further left, drowns those at the edge and brings crabs in on the first column.
using UnityEngine;

public static partial class Scenes
{
	public static void Level4_2()
	{
		Battle(4);
		Squad();
		Place("Goblin", 3, 9);
		Place("GoblinArcher", 6, 12);
		MarineStorm storm = new GameObject("MarineStorm").AddComponent<MarineStorm>();
		storm.seaIdle = Prefabs.Clip("seaIdle", 4);
		storm.seaIdle.wrapMode = WrapMode.Loop;
		storm.seaWave = Prefabs.Clip("seaWave", 3);
		storm.seaWave.AddEvent(new AnimationEvent { time = 0.5f, functionName = "PlaySound" }); // the wave's roar
		storm.soundBigWave = Prefabs.Sound("bigWave");
		storm.aniDrowned = Prefabs.Clip("aniDrowned");
		storm.aniDrownedPlayer = Prefabs.Clip("aniDrownedPlayer");
		storm.soundsDrowned = Prefabs.Sounds("drowned", 2);
		storm.effectBubbles = Prefabs.Get("Prefabs/EffectBubbles");
		storm.seaMonsters = new[] { Prefabs.Get("Units/Crab").GetComponent<Unit>() };
		for (int i = 0; i < 2; i++)
		{
			GameObject sea = Prefabs.Quad("sea" + i, storm.transform);
			sea.transform.position = new Vector3(-4, 0, 0);
			sea.AddComponent<Animation>().clips = new[] { storm.seaIdle };
			sea.AddComponent<PlaySeaSoundEffect>().sounds = Prefabs.Sounds("surf", 2);
		}
	}
}
