// The scene Level1_2: the hero and two dwarves at the foot of the column walk over a trigger of every kind, a row a
// turn (see example/Trigers.cs); a spider egg is presented when they reach its row, a goblin scout comes down the side.
using UnityEngine;

public static partial class Scenes
{
	public static void Level1_2()
	{
		Battle(4);
		Place("Hero", 5, 5);
		Place("Dwarf", 4, 5);
		Place("Dwarf", 6, 5);

		PlaceTriger("ExpBonus", 5, 6);
		PlaceTriger("Campfire", 4, 6);
		PlaceTriger("SecretStone", 6, 6);
		PlaceTriger("Consume8Mine", 5, 7);
		PlaceTriger("SplashMap", 4, 7);
		PlaceTriger("BossState", 6, 7);
		PlaceTriger("Consume2TurnBack", 5, 8);
		PlaceTriger("HintTalk", 4, 8);
		PlaceTriger("MovieLava", 6, 8);
		PlaceTriger("HintFilm", 5, 9);
		PlaceTriger("CheckPoint", 4, 9);
		Place("SpiderEgg", 2, 10);
		PlaceTriger("PresentEgg", 2, 10);
		PlaceTriger("BossOrcChief", 5, 11);
		PlaceTriger("BossDragon", 5, 12);
		PlaceTriger("Consume3Heal", 9, 12);
		Place("GoblinScout", 9, 14);
	}

	/// <summary>A trigger prefab (Trigers/name) on the cell x, z, named as its prefab (the name it is saved under).</summary>
	public static Triger PlaceTriger(string name, int x, int z)
	{
		Triger t = (Triger)Object.Instantiate(Prefabs.Get("Trigers/" + name).GetComponent<Triger>(), new Vector3(x, 0, z), Quaternion.identity);
		t.name = name;
		return t;
	}
}
