// The scene Level0, the tutorial battle: the hero and his squad at the foot of the column, goblins of every AI and
// attack area ahead of them, a rock, an egg, a goblin camp that levels its group, the drop table of the engine, and two floor texts of the tutorial.
using UnityEngine;

public static partial class Scenes
{
	public static void Level0()
	{
		Battle(4);
		LevelMusic("tutorialMusic", "forestAmbience", 4);
		Place("Hero", 5, 5);
		Place("Dwarf", 4, 5);
		Place("Dwarf", 6, 5);
		Place("DwarfArcher", 5, 4);
		Place("DwarfHealer", 4, 4);

		Place("Goblin", 5, 10);
		Place("GoblinScout", 2, 11);
		Place("Rock", 4, 12);
		Place("GoblinArcher", 7, 12);
		Place("GoblinShaman", 5, 14);
		Place("Wolf", 8, 14);
		Place("Bat", 3, 15);
		Place("GoblinBomber", 6, 16);
		Place("Orc", 5, 17).KnokoutTrigger = Prefabs.Get("Trigers/Bounty").GetComponent<Triger>();
		Place("GoblinThief", 9, 17);
		Place("SpiderEgg", 2, 18);
		Place("GoblinBombard", 7, 19);
		Transform camp = new GameObject("GoblinCamp").transform;
		camp.gameObject.AddComponent<SetGroupLevel>().newLevel = 3;
		foreach (Unit u in new[] { Place("Goblin", 4, 21), Place("Goblin", 6, 21), Place("GoblinHealer", 5, 23), Place("GoblinDrummer", 4, 23),
			Place("GoblinShield", 6, 23), Place("GoblinHorn", 5, 24) })
			u.transform.parent = camp;
		Place("Orc", 5, 29);
		FloorText("Вперёд!", 5, 7);
		FloorText("Гоблинский лагерь", 5, 20);
	}
}
