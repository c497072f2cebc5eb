using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The boss fights, each in its level as the start runs it, behind the expiry check (example/Bosses.cs: the
/// squad steps on the boss state, the boss is ahead); then the rules of BigUnit that the bosses rest on.</summary>
public class BossTests
{
	static BossTests()
	{
		PlayerLoop.sceneLoaded += name => {
			foreach (HeroHelper h in Object.FindObjectsOfType(typeof(HeroHelper))) Object.DestroyImmediate(h);
		};
	}

	/// <summary>Starts the level anew (no save to load) with a seeded Random.</summary>
	static void Start(string level)
	{
		Engine.DoNotLoadFromStream();
		Play.Start(level, false);
		Global.difficultLevel = DifficultTypes.Normal;
		UnityEngine.Random.seed = 7;
		Play.Frames(5);
	}

	/// <summary>Presses the button and runs the turn to its end, closing the bat's messages that hold it.</summary>
	static void Turn(string button)
	{
		Play.Run("press " + button, TextWriter.Null);
		Settle();
	}

	static void Settle()
	{
		for (int i = 0; i < 3000 && !Engine.IsControllIsFree(); i++)
		{
			Play.Frames(1);
			if (GUI.controls.Any(g => g.text == "Continue")) Play.Run("click Continue", TextWriter.Null);
		}
		Play.Frames(10);
	}

	/// <summary>Turns (the button pressed) until done says so, at most n.</summary>
	static void TurnsUntil(string button, int n, Func<bool> done)
	{
		for (int i = 0; i < n && !done(); i++) Turn(button);
		Assert.True(done(), "not within " + n + " turns");
	}

	/// <summary>A hit that lands (no dodge) outside a turn, shown to its end.</summary>
	static void Hit(Unit u, float damage)
	{
		u.dexterity = 0;
		u.InputDamage(damage, DamageTypes.Physic, Time.time, false);
		Settle();
	}

	static T[] All<T>() where T : Unit { return Object.FindObjectsOfType(typeof(T)).Cast<T>().Where(u => u.life > 0).ToArray(); }
	static Unit[] Team(TeamTypes team) { return All<Unit>().Where(u => u.team == team).ToArray(); }
	static Unit At(int x, int z) { return Engine.tiles[x, z] as Unit; }

	/// <summary>Whether every cell of the unit's block holds it.</summary>
	static bool Holds(BigUnit u)
	{
		for (int i = 0; i < u.unitWidth; i++)
			for (int j = 0; j < u.unitHeight; j++)
				if (Engine.tiles[u.x + i, u.z + j] != u) return false;
		return true;
	}

	static float Progress(string achieve) { return Achievements.current[achieve].progress; }

	[Fact]
	public void TheDragonArrivesByItsTriggerParalysesTeleportsHealsCopiesIsRebornAndGrantsItsAchievement()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level2_1");
		Turn("Forward");
		Turn("Forward");
		BossDragon dragon = At(5, 12) as BossDragon; // AddBossDragon, five rows ahead: shown, on its team, at the turn's end
		Assert.Equal(TeamTypes.Boss, dragon.team);
		Assert.True(dragon.transform.GetChild(0).gameObject.activeSelf);
		Assert.True(Holds(dragon));
		dragon.life = 400;
		foreach (Unit u in Engine.playerUnits) u.maxLife = u.life = 1000; // the squad outlasts the forms
		bool paralysed = false, teleported = false, healed = false;
		for (int i = 0; i < 20 && !(paralysed && teleported && healed && Team(TeamTypes.BossHelper).Length > 0); i++)
		{
			float life = dragon.life;
			Vector3 p = dragon.transform.position;
			Turn("Forward");
			paralysed |= All<Unit>().Any(u => u.name.StartsWith("Dwarf") && u.isCapture);
			teleported |= Vector3.Distance(p, dragon.transform.position) > 2;
			healed |= dragon.life > life;
		}
		Assert.True(paralysed && teleported && healed);
		Assert.NotEmpty(Team(TeamTypes.BossHelper)); // copies of the squad's units
		Assert.True(Holds(dragon));
		Assert.All(Team(TeamTypes.BossHelper), u => Assert.StartsWith("Dwarf", u.name));
		TurnsUntil("Wait", 6, () => dragon.defence > 0); // the heal form's armour holds
		float before = dragon.life;
		Hit(dragon, 100);
		Assert.Equal(before - 100 * (100 - dragon.defence) * 0.01f, dragon.life, 3);

		Hit(dragon, 10000); // reborn as two smaller dragons
		BossDragon[] reborn = All<BossDragon>();
		Assert.Equal(2, reborn.Length);
		Assert.All(reborn, d => { Assert.Equal(2, d.unitWidth); Assert.True(Holds(d)); });
		Assert.True(Engine.isBoss);
		Hit(reborn[0], 10000);
		Assert.True(Engine.isBoss);
		Hit(reborn[1], 10000);
		Assert.Equal((int)DifficultTypes.Normal + 1, Progress("BossDragon"));
		Assert.False(Engine.isBoss);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TheDragonDyingAmongTheSquadIsRebornAsTwoSmallDragonsOnTheField()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level2_1");
		Turn("Forward");
		Turn("Forward");
		Turn("Wait");
		Turn("Wait"); // from its second turn it moves at the turn's end, weighing the cells about the squad
		BossDragon dragon = All<BossDragon>().Single();
		Scenes.Place("Dwarf", dragon.x + 3, dragon.z); // the squad close around it: no room for a small dragon at its right nor past it
		Scenes.Place("Dwarf", dragon.x, dragon.z + 3);
		Play.Frames(1);
		Hit(dragon, 10000);
		BossDragon[] reborn = All<BossDragon>();
		Assert.Equal(2, reborn.Length);
		Assert.All(reborn, d => Assert.True(Holds(d)));
		Hit(reborn[0], 10000);
		Hit(reborn[1], 10000);
		Assert.Equal((int)DifficultTypes.Normal + 1, Progress("BossDragon"));
		Assert.False(Engine.isBoss);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TheTeleportingDragonSetsOffTheMinesWhereItLandsNotWhereItStood()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level2_1");
		Turn("Forward");
		Turn("Forward");
		BossDragon dragon = All<BossDragon>().Single();
		dragon.maxLife = dragon.life = 100000;
		for (int n = 0; n < 9; n++)
		{
			for (int i = 1; i <= 10; i++) // mines on every cell of the field that holds no trigger nor the squad
				for (int j = Engine.activeObject.z - 1; j < Engine.activeObject.z + 9; j++)
					if (Engine.GetTriger(i, j) == null && !Engine.playerUnits.Contains(At(i, j))) Scenes.PlaceTriger("MineConsume", i, j);
			Play.Frames(1);
			int x = dragon.x, z = dragon.z;
			Turn("Wait");
			if (Math.Abs(dragon.x - x) + Math.Abs(dragon.z - z) <= 2) continue;
			for (int i = 0; i < dragon.unitWidth; i++)
				for (int j = 0; j < dragon.unitHeight; j++)
				{
					Assert.Null(Engine.GetTriger(dragon.x + i, dragon.z + j));
					if (At(x + i, z + j) != dragon) Assert.NotNull(Engine.GetTriger(x + i, z + j));
				}
			Assert.Empty(PlayerLoop.exceptions);
			return;
		}
		Assert.Fail("no teleport");
	}

	[Fact]
	public void ThePhoenixLaysEggsBurnsItsPadsRespawnsWhileAPadIsFreeThenDies()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level2_2");
		BossFenix phoenix = All<BossFenix>().Single();
		foreach (Unit u in Engine.playerUnits) u.maxLife = u.life = 1000; // the squad outlasts the fight
		TurnsUntil("Forward", 20, () => All<UnitEgg>().Length > 0);
		Vector3 dead = phoenix.transform.position;
		Hit(phoenix, 10000);
		Turn("Wait"); // it rises on a free pad at the turn's end
		Assert.Contains(phoenix.transform.position, phoenix.respawnPoses);
		Assert.Equal(phoenix.maxLife, phoenix.life);
		Assert.Equal(TeamTypes.Boss, phoenix.team);
		Assert.True(Holds(phoenix));
		Assert.NotSame(phoenix, Engine.tiles[(int)dead.x, (int)dead.z]);
		Vector3 free = phoenix.respawnPoses.Single(p => p != phoenix.transform.position);
		Unit blocker = Scenes.Place("Dwarf", (int)free.x, (int)free.z);
		Play.Frames(1);
		blocker.maxLife = blocker.life = 1000;
		TurnsUntil("Wait", 12, () => blocker.life < blocker.maxLife); // the pads burn
		foreach (Vector3 p in phoenix.respawnPoses) // it has left its own pad: block that one too
			if (Engine.tiles[(int)p.x, (int)p.z] == null) Scenes.Place("Rock", (int)p.x, (int)p.z);
		Play.Frames(1);
		Hit(phoenix, 10000); // no free pad: dies for real
		Assert.True(phoenix == null || phoenix.life <= 0);
		Assert.Equal((int)DifficultTypes.Normal + 1, Progress("BossFenix"));
		Assert.False(Engine.isBoss);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TheOrcCallsHelpersShellsTheSquadEatsAndLeavesAChestWhenItDies()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level2_3");
		BossOrc orc = All<BossOrc>().Single();
		Consumes.SetCountOf(ConsumeTypes.SuperChest, 0);
		Turn("Forward"); // the horn: four goblins come
		Assert.Equal(4, Team(TeamTypes.BossHelper).Length);
		Turn("Wait");
		Turn("Wait"); // the four mortars fire through the artillery: shells land the next turn
		Assert.Equal(4, Object.FindObjectsOfType(typeof(Transform)).Count(t => t.name == "BulletShadow(Clone)"));
		float squad = Engine.playerUnits.Sum(u => u.life);
		Turn("Wait");
		Assert.True(Engine.playerUnits.Sum(u => u.life) < squad);
		orc.life = 300;
		Turn("Wait"); // eats from its barrel
		Assert.Equal(300 + orc.healLife, orc.life);
		Hit(orc, 10000);
		Assert.Equal((int)DifficultTypes.Normal + 1, Progress("BossOrc"));
		Assert.Equal(1, Consumes.GetCountOf(ConsumeTypes.SuperChest));
		Assert.Empty(All<MortireBoss>());
		Assert.Null(At(4, 13)); // the horn
		Assert.False(Engine.isBoss);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TheSlimeCrushesWhatItLandsOnAndThrowsOutSmallSlimesWhenHit()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level2_4");
		Unit[] under = { At(4, 11), At(5, 11), At(6, 12) };
		Turn("Forward");
		Turn("Forward"); // AddBoss drops it three rows ahead
		BossSlime slime = All<BossSlime>().Single();
		Assert.Equal(new Vector3(4, 0, 10), slime.transform.position);
		Assert.True(Holds(slime));
		Assert.All(under, u => Assert.True(u == null || u.life <= 0));
		TurnsUntil("Forward", 6, () => All<Unit>().Any(u => u.name == "SlimeSmall"));
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TheLogCapturesGrowsBushesAtTheSidesAndShoots()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level3_1");
		TurnsUntil("Forward", 8, () => All<Unit>().Any(u => u.isCapture) && All<Unit>().Any(u => u.name == "ZBush"));
		Assert.All(All<Unit>().Where(u => u.name == "ZBush"), b => { Assert.Contains(b.x, new[] { 1, 10 }); Assert.Equal(TeamTypes.Boss, b.team); });
		Assert.Contains(Engine.playerUnits, u => u.life < u.maxLife);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TheLogKilledByTheSquadGivesItsAchievementAndTheColumnMovesAgain()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level3_1");
		BossTree log = All<BossTree>().Single();
		TurnsUntil("Forward", 30, () => log == null || log.life <= 0); // the hero's blows: the log keeps the others captured
		Assert.Equal((int)DifficultTypes.Normal + 1, Progress("BossLog"));
		Assert.False(Engine.isBoss);
		foreach (string c in new[] { "infoOk", "itemTake", "InventoryClose" }) // its achievement, the dropped item
			Play.Run("click " + c, TextWriter.Null);
		int z = Engine.activeObject.z;
		Turn("Forward");
		Assert.Equal(z + 1, Engine.activeObject.z);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TheBossStateHoldsTheColumnAndGivesTheSquadNineRowsUntilTheTrainingBossDies()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level3_2");
		BossTraining boss = All<BossTraining>().Single();
		Turn("Forward"); // StartBossState
		Assert.True(Engine.isBoss);
		Assert.Equal(9, Engine.playerCeils);
		int z = Engine.activeObject.z;
		TurnsUntil("Forward", 2, () => Hero.activeHero.life < Hero.activeHero.maxLife); // its breath
		Assert.Equal(z, Engine.activeObject.z);
		TurnsUntil("Forward", 4, () => boss == null);
		Assert.False(Engine.isBoss);
		Assert.Equal(5, Engine.playerCeils);
		Assert.Empty(PlayerLoop.exceptions);
	}

	// The rules of BigUnit.

	[Fact]
	public void ABigUnitHoldsItsBlockMovesItWholeIfFreeAndClearsItOnDeath()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level3_2");
		BigUnit boss = All<BigUnit>().Single();
		Assert.True(Holds(boss));
		Assert.Equal(new Vector3(5.5f, 0, 10.5f), boss.unitCenter);
		Assert.True(boss.Move(new Vector3(-1, 0, -1)) > 0);
		Assert.True(Holds(boss));
		foreach (Vector2 c in new[] { new Vector2(6, 10), new Vector2(6, 11), new Vector2(5, 11) })
			Assert.Null(Engine.tiles[(int)c.x, (int)c.y]);
		Scenes.Place("Rock", 3, 8);
		Play.Frames(1);
		Assert.Equal(0, boss.Move(new Vector3(-1, 0, -1))); // one cell of the new block is taken
		Assert.Equal(new Vector3(4, 0, 9), boss.transform.position);
		Hit(boss, 10000);
		for (int i = 4; i < 6; i++)
			for (int j = 9; j < 11; j++)
				Assert.Null(Engine.tiles[i, j]);
	}

	[Fact]
	public void EachTurnsAttackIsChosenFromBossAttacks()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level2_2");
		BossFenix phoenix = All<BossFenix>().Single();
		int[] chosen = new int[phoenix.bossAttacks.Length];
		for (int seed = 1; seed < 10; seed++)
		{
			UnityEngine.Random.seed = seed;
			int expected = UnityEngine.Random.Range(0, phoenix.bossAttacks.Length);
			UnityEngine.Random.seed = seed;
			int dead;
			float time = Time.time;
			phoenix.Attack(out dead, ref time);
			Assert.Equal(phoenix.bossAttacks[expected].attackType, phoenix.attackType);
			Assert.Equal(phoenix.bossAttacks[expected].damage, phoenix.damage);
			chosen[expected]++;
		}
		Assert.DoesNotContain(0, chosen);
	}
}
