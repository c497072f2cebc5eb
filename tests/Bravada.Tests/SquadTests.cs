using System;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Battle, part 2 (the squad, consumables, items, vendor, treasure, mortar, save and undo, the menus in a level)
/// as the start runs it, behind the expiry check, with a seeded Random and no consumables, items or money carried in.</summary>
public class SquadTests
{
	static void Start(string scene, Action board, bool keepProfile = false)
	{
		Action<string> behind = name => {
			foreach (HeroHelper h in Object.FindObjectsOfType(typeof(HeroHelper))) Object.DestroyImmediate(h);
			HeroItems.ReLoadProgress();
			if (board != null) board();
		};
		if (!keepProfile) Directory.files.Clear();
		Engine.moneySetFromData(0);
		PlayerLoop.sceneLoaded += behind;
		Engine.DoNotLoadFromStream(); // a new game (static state of earlier tests: a load, a comics' difficulty menu)
		Engine.isShowMenuDifficult = false;
		try { Play.Start(scene, false); }
		finally { PlayerLoop.sceneLoaded -= behind; }
		foreach (ConsumeTypes t in Enum.GetValues(typeof(ConsumeTypes))) Consumes.SetCountOf(t, 0);
		Global.difficultLevel = DifficultTypes.Normal;
		UnityEngine.Random.seed = 7;
		Run("frames 5");
	}

	static string Run(params string[] commands)
	{
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try { foreach (string c in commands) Play.Run(c, output); }
		finally { Console.SetOut(console); }
		return output.ToString();
	}

	/// <summary>Runs the commands, then frames until the turn they start has ended.</summary>
	static string Turn(params string[] commands)
	{
		string output = Run(commands);
		for (int i = 0; i < 1000 && !Engine.IsControllIsFree(); i++) Play.Frames(1);
		return output;
	}

	static Unit At(int x, int z) { return Engine.tiles[x, z] as Unit; }

	[Fact]
	public void TheChestOpensOnceForTheSquadAndDropsItsItem()
	{
		Start("Level1_1", null);
		Turn("press Forward");
		Engine.activeObject.RemoveAllEnemies();
		Unit hero = Hero.activeHero, chest = At(8, 6);
		hero.life = 50;
		Turn("press Right");
		Assert.False(chest);
		Assert.Equal(65, hero.life, 3); // healed once: the units before the chest in initiative order do not attack again
		Assert.Contains("Button \"Взять\"", Run("show"));
		Assert.Equal(1, HeroItems.current["Сylinder_hat"].quality);
		Assert.Empty(PlayerLoop.exceptions);

		Start("Level1_1", null, true); // the same chest again: the engine's drop instead
		Turn("press Forward");
		Turn("press Right");
		Assert.Contains(Object.FindObjectsOfType(typeof(AddConsume)), o => ((AddConsume)o).x == 8 && ((AddConsume)o).z == 6);
		Assert.DoesNotContain("Взять", Run("show"));
	}
}
