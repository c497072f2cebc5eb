// The scene MenuSelectWeapon (nothing in the code loads it by name: the start loads it by this name): the squad with two
// heroes on a battle field; MenuSelectWeapon keeps the hero whose weapon the player takes and starts Level1_1 from the
// level-start save.
using UnityEngine;

public static partial class Scenes
{
	public static void MenuSelectWeapon()
	{
		Battle(4);
		MenuSelectWeapon menu = new GameObject("MenuSelectWeapon").AddComponent<MenuSelectWeapon>();
		menu.firstHero = (Hero)Place("Hero", 4, 5);
		menu.firstWeapon = Prefabs.Tex("weaponSword");
		menu.secondHero = (Hero)Place("HeroAxe", 6, 5);
		menu.secondWeapon = Prefabs.Tex("weaponAxe");
		menu.soundSelect = Prefabs.Sound("selectWeapon");
		menu.music = Prefabs.Sound("selectMusic");
		menu.nextLevelMusic = Prefabs.Sound("chapter1");
		Place("Dwarf", 5, 5);
		Place("DwarfArcher", 4, 4);
		Place("DwarfHealer", 6, 4);
	}
}
