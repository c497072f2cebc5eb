// The scene Level4_3, the goblin batteries: mortars on both edges of the column (ArtilleryAttack) load every third
// turn, mark their targets among the squad's rows and hit them the turn after; the squad's hero is the elder
// (HeroHealer), who heals the wounded beside him.
using UnityEngine;

public static partial class Scenes
{
	public static void Level4_3()
	{
		Battle(4);
		Place("Elder", 5, 5);
		Place("Dwarf", 4, 5);
		Place("Dwarf", 6, 5);
		Place("DwarfArcher", 5, 4);
		Place("Goblin", 5, 10);
		Place("GoblinShaman", 3, 13);
		Artillery(60, 30, new Vector3(0, 0, 6), new Vector3(11, 0, 9), new Vector3(0, 0, 12));
	}
}
