// The scene Level4_1, the burning forest: a line of fire (Pursuit) follows the squad up the column from three rows
// behind it, the trees at the edges burning with it; a unit behind the line burns, the deeper the more.
using UnityEngine;

public static partial class Scenes
{
	public static void Level4_1()
	{
		Battle(4);
		Squad();
		Place("Goblin", 4, 10);
		Place("GoblinArcher", 7, 12);
		Place("Wolf", 5, 14);
		Pursuit pursuit = new GameObject("Pursuit").AddComponent<Pursuit>();
		pursuit.pursuitObj = Prefabs.Get("Prefabs/PursuitFire");
		pursuit.transLeftFire = Prefabs.Quad("TreesFireLeft", pursuit.transform).transform;
		pursuit.transRightFire = Prefabs.Quad("TreesFireRight", pursuit.transform).transform;
	}
}
