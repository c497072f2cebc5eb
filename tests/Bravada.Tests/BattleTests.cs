using System;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The tutorial battle Level0 as the start runs it, behind the expiry check (HeroHelper is removed after the
/// scene is built, before its Start), with a seeded Random.</summary>
public class BattleTests
{
	/// <summary>Starts Level0; board (if any) changes the scene before its first frame: units placed there start with it.</summary>
	static void Start(Action board)
	{
		Action<string> behind = name => {
			foreach (HeroHelper h in Object.FindObjectsOfType(typeof(HeroHelper))) Object.DestroyImmediate(h);
			if (board != null) board();
		};
		PlayerLoop.sceneLoaded += behind;
		try { Play.Start("Level0", false); }
		finally { PlayerLoop.sceneLoaded -= behind; }
		Global.difficultLevel = DifficultTypes.Normal;
		UnityEngine.Random.seed = 7;
		Run("frames 5");
	}

	static string Run(params string[] commands)
	{
		StringWriter output = new StringWriter();
		foreach (string c in commands) Play.Run(c, output);
		return output.ToString();
	}

	/// <summary>Presses the button and runs the turn it starts to its end (the engine free for the next command).</summary>
	static void Turn(string press)
	{
		Run(press);
		for (int i = 0; i < 1000 && !Engine.IsControllIsFree(); i++) Play.Frames(1);
	}

	static Unit At(int x, int z) { return Engine.tiles[x, z] as Unit; }

	[Fact]
	public void ForwardMovesTheSquadOneCellTheEnemiesAnswerAndTheColumnAdvances()
	{
		Start(null);
		Unit hero = Hero.activeHero, archer = At(5, 4), healer = At(4, 4), goblin = At(5, 10);
		float cameraZ = Camera.main.transform.position.z;
		hero.life = 50;
		Turn("press Forward");
		Run("frames 30");
		Assert.Same(hero, At(5, 6));
		Assert.Same(archer, At(5, 5));
		Assert.Equal(9, goblin.z);
		Assert.Equal(5, Engine.activeObject.z);
		Assert.Equal(1, Engine.turnNumber);
		Assert.Equal(1, Engine.forwardTurnNumber);
		Assert.Equal(cameraZ + 1, Camera.main.transform.position.z, 1);
		Assert.Equal(50 + hero.maxLife * Global.unitGainLife + healer.damage, hero.life, 3); // a new furthest row, then the healer
		Turn("press Right -1");
		Turn("press ForwardRight");
		Turn("press Wait");
		Assert.Same(hero, At(5, 7));
		Assert.Equal(4, Engine.turnNumber);
		Assert.Empty(PlayerLoop.exceptions);
	}
}
