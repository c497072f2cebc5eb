// The scene Level1_1, the camp at the first chapter's start: the squad with consumables to pick up (three on its first
// step) and the lesson that opens the tactic mode, a treasure chest with the money hat, the vendor (five rows ahead),
// a mortar for the squad and one that a goblin crew fires (ArtilleryAttack), and a few goblins. Its prefabs: the chest,
// vendor and mortar units, the cookie pot that the Cookies consumable puts down, the hero's items, the mortar's shells,
// and the portraits of the difficulty menu that the chapter start shows.
using System;
using UnityEngine;

public static partial class Scenes
{
	public static void Level1_1()
	{
		Battle(4);
		Place("Hero", 5, 5);
		Place("Dwarf", 4, 5);
		Place("Dwarf", 6, 5);
		Place("DwarfArcher", 5, 4);
		Place("DwarfHealer", 4, 4);
		PlaceTriger("Consume2TurnBack", 4, 6);
		PlaceTriger("Consume10SuperChest", 5, 6);
		PlaceTriger("Consume3Heal", 6, 6);
		PlaceTriger("Consume5LevelUp", 8, 6);
		PlaceTriger("TacticLesson", 5, 7);
		Place("Chest", 2, 6);
		Place("Mortar", 8, 8);
		Place("Vendor", 1, 10);
		Place("Goblin", 5, 10);
		Place("Goblin", 3, 11);
		Place("GoblinArcher", 7, 12);
		Place("Mortar", 2, 13);
		Place("GoblinBombard", 2, 14);

		Artillery(60, 30);
	}
}

public static partial class Prefabs
{
	static void Camp()
	{
		foreach (string side in new[] { "dwarf", "enemy" }) // the difficulty menu's portraits
			foreach (DifficultTypes d in Enum.GetValues(typeof(DifficultTypes)))
				Register("Textures/" + side + d, Tex(side + d));
		Asset("BulletShadow", o => o.AddComponent<MeshRenderer>());
		Asset("Bullet", o => Quad("mesh", o.transform));
		foreach (string name in new[] { "Сylinder_hat", "IronHelm", "HornedHelm", "Crown" })
			ItemPrefab(name, Item.ItemTypes.Helm, 100, 15);
		foreach (string name in new[] { "Axe", "Hammer", "Mace", "Spear", "Pick", "Sabre", "Club", "Flail", "Halberd", "Crossbow", "Staff" })
			ItemPrefab(name, Item.ItemTypes.Weapon, 130, 0);
		TrigerPrefab<AddAchievement>("TacticLesson", ActivationTypes.OnTile, t => t.achievePref_ = (Achieve)Resources.Load("Achievements/Tactic", typeof(Achieve)));
		UnitPrefab<Unit>("ZCookie", TeamTypes.Player, u => Stats(u, 60, 0, 0, AttackTypes.None, 1, AITypes.None));
		UnitPrefab<Treasure>("Chest", TeamTypes.None, u => {
			Stats(u, 100, 0, 0, AttackTypes.Point, 1, AITypes.DoNotMove).ExpCoefForUnit = 0;
			u.dropChance.dropItems = new[] { new DropChance.DropEntry { chance = 1, item = Get("Items/Сylinder_hat") } };
		});
		UnitPrefab<Vendor>("Vendor", TeamTypes.None, u => {
			Stats(u, 500, 0, 0, AttackTypes.None, 1, AITypes.DoNotMove).ExpCoefForUnit = 0;
			u.goods = new[] { Good("Trigers/Consume3Heal", 10, 3), Good("Trigers/Consume2TurnBack", 20, 2), Good("Trigers/Consume1Soul", 15, 1),
				Good("Items/IronHelm", 50, 1) };
		});
		UnitPrefab<Mortire>("Mortar", TeamTypes.None, u => {
			Stats(u, 500, 0, 0, AttackTypes.None, 1, AITypes.DoNotMove).ExpCoefForUnit = 0;
			u.mortirePrepared = Clip("aniPrepared", 0.5f);
			u.mortireParams = new Consumes.ConsumeParams { type = ConsumeTypes.Mortire, name = "Мортира", content = new GUIContent(),
				object3D = Get("Prefabs/Consume11") };
		});
	}

	static Good Good(string path, int cost, int count)
	{
		return new Good { goodObject = Get(path), cost = cost, count = count };
	}
}
