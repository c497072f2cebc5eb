// The scene Level4_3, the goblin batteries: mortars on both edges of the column (ArtilleryAttack) load every third
// turn, mark their targets among the squad's rows and hit them the turn after.
using UnityEngine;

public static partial class Scenes
{
	public static void Level4_3()
	{
		Battle(4);
		Squad();
		Place("Goblin", 5, 10);
		Place("GoblinShaman", 3, 13);
		Artillery(60, 30, new Vector3(0, 0, 6), new Vector3(11, 0, 9), new Vector3(0, 0, 12));
	}
}
