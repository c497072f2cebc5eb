using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The turn effects, each in its level as the start runs it (example/Level4_1.cs ...), behind the expiry check,
/// with a seeded Random and units that never dodge: what each does to the board after the turns it needs, and an
/// effect's state brought back by an undo.</summary>
public class TurnEffectTests
{
	/// <summary>Every level built, the first and the one an undo builds again, begins behind the expiry check.</summary>
	static TurnEffectTests()
	{
		PlayerLoop.sceneLoaded += name => {
			foreach (HeroHelper h in Object.FindObjectsOfType(typeof(HeroHelper))) Object.DestroyImmediate(h);
		};
	}

	/// <summary>Starts the level as a new game; board (if any) changes it before its first frame.</summary>
	static void Start(string scene, Action board = null)
	{
		Action<string> setup = name => {
			foreach (Unit u in Object.FindObjectsOfType(typeof(Unit))) u.dexterity = 0;
			if (board != null) board();
		};
		PlayerLoop.sceneLoaded += setup;
		Engine.DoNotLoadFromStream(); // a new game: an earlier test's save is not applied
		Engine.isShowMenuDifficult = false;
		try { Play.Start(scene, false); }
		finally { PlayerLoop.sceneLoaded -= setup; }
		foreach (ConsumeTypes t in Enum.GetValues(typeof(ConsumeTypes))) Consumes.SetCountOf(t, 0);
		Global.difficultLevel = DifficultTypes.Normal;
		UnityEngine.Random.seed = 7;
		Play.Frames(30);
	}

	static void Run(params string[] commands)
	{
		foreach (string c in commands) Play.Run(c, TextWriter.Null);
	}

	/// <summary>Runs the commands, then frames until the turn they start has ended and what it threw has landed.</summary>
	static void Turn(params string[] commands)
	{
		Run(commands);
		for (int i = 0; i < 3000 && !Engine.IsControllIsFree(); i++) Play.Frames(1);
		Play.Frames(60); // the last shells and rocks land
	}

	static T Find<T>() where T : Object { return (T)Object.FindObjectOfType(typeof(T)); }

	static List<GameObject> Shadows(string name) { return PlayerLoop.SceneObjects().Where(o => o.name == name).ToList(); }

	/// <summary>Where the scene's objects of that name stand.</summary>
	static List<Vector3> Marks(string name)
	{
		return Shadows(name).Select(o => o.transform.position).OrderBy(p => p.x).ThenBy(p => p.z).ToList();
	}

	static Dictionary<Unit, float> Lives() { return Engine.activeUnits.ToDictionary(u => u, u => u.life); }

	static bool On(Vector3 mark, Unit u) { return Mathf.RoundToInt(mark.x) == u.x && Mathf.RoundToInt(mark.z) == u.z; }

	[Fact]
	public void PursuitsLineOfFireMovesUpAndBurnsTheUnitsBehindItTheDeeperTheMore()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level4_1", () => Find<Pursuit>().startPosZ = 1); // the line starts on the squad's front row
		Pursuit pursuit = Find<Pursuit>();
		Assert.Equal(Enumerable.Repeat(5f, 10), Marks("PursuitFire(Clone)").Select(p => p.z));
		Dictionary<Unit, float> life = Lives();
		Run("press Wait"); // the turn's effects act at once
		List<Vector3> line = Marks("PursuitFire(Clone)");
		Assert.Contains(line, p => p.z == 6);
		foreach (Unit u in Engine.playerUnits)
		{
			float depth = line[u.x - 1].z - u.z;
			Assert.Equal(depth < 0 ? 0 : pursuit.startDamage * (1 + depth), life[u] - u.life, 3);
		}
		Assert.True(life[Engine.tiles[5, 4] as Unit] - (Engine.tiles[5, 4] as Unit).life >= 2 * pursuit.startDamage); // the archer, a row deeper
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TheSeasWaveEveryFourthTurnPushesUnitsLeftDrownsThoseAtTheEdgeAndBringsCrabs()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level4_2");
		Unit hero = Hero.activeHero, rightDwarf = Engine.tiles[6, 5] as Unit, goblin = Engine.tiles[3, 9] as Unit;
		for (int i = 0; i < 3; i++) Turn("press Wait");
		Assert.Equal(new Vector3(5, 0, 5), hero.transform.position);
		Assert.Empty(Marks("Crab"));
		Turn("press Wait", "frames 200");
		Assert.Equal(new Vector3(3, 0, 5), hero.transform.position); // the wave's middle: two cells on the left half
		Assert.Equal(new Vector3(5, 0, 5), rightDwarf.transform.position); // one cell further right
		Assert.Same(hero, Engine.tiles[3, 5]);
		Assert.False(goblin); // at the edge: drowned
		Assert.Contains(Engine.activeUnits, u => u.name == "Crab" && u.team == TeamTypes.Enemy1);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void ArtilleryMarksTargetsInTheSquadsRowsEveryThirdTurnAndHitsThemTheTurnAfter()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level4_3");
		ArtilleryAttack artillery = Find<ArtilleryAttack>();
		bool hit = false;
		for (int turn = 1; turn <= 12 && !hit; turn++)
		{
			List<Vector3> marks = Marks("BulletShadow(Clone)");
			Dictionary<Unit, float> life = Lives();
			Run("press Wait"); // the turn's effects act at once, before any unit attacks
			foreach (Unit u in life.Keys)
			{
				float damage = 0;
				foreach (Vector3 m in marks)
					if (On(m, u)) damage += artillery.damageCenter * (100 - u.defence) / 100;
					else if (Mathf.Abs(m.x - u.x) + Mathf.Abs(m.z - u.z) == 1) damage += artillery.damageSplash * (100 - u.magicDefence) / 100;
				Assert.Equal(damage, life[u] - u.life, 3);
				hit |= damage > 0;
			}
			Turn();
			marks = Marks("BulletShadow(Clone)");
			Assert.Equal(turn % 3 == 0 ? 2 : 0, marks.Count); // the mortars of rows 6 and 9 (the one of row 12 is out of range)
			Assert.All(marks, m => Assert.InRange(m.z, Engine.activeObject.z - 1, Engine.activeObject.z - 1 + Engine.playerCeils));
		}
		Assert.True(hit);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void UnderTheBatteriesTheElderHealsAWoundedUnitBesideHim()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level4_3");
		Unit elder = Hero.activeHero, wounded = null;
		Assert.IsType<HeroHealer>(elder);
		for (int turn = 1; turn <= 12 && wounded == null; turn++)
		{
			Turn("press Wait");
			wounded = Engine.playerUnits.FirstOrDefault(u => u != elder && u.life < u.maxLife);
		}
		float life = wounded.life;
		Turn("press Wait");
		Assert.Equal(Mathf.Min(wounded.maxLife, life + elder.damage), wounded.life, 3);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void RocksFallMoreEachTurnOnTheCellsMarkedBlockingFreeOnesAndHurtingUnits()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level4_4", () => { Find<Collapse>().rockCount = 40; Find<Collapse>().liveRockChance = 0; }); // deep in the collapse
		Collapse collapse = Find<Collapse>();
		bool hurt = false, blocked = false;
		for (int turn = 1; turn <= 10 && !(hurt && blocked); turn++)
		{
			List<GameObject> shadows = Shadows("RockShadow(Clone)");
			List<Vector3> marks = Marks("RockShadow(Clone)");
			Dictionary<Unit, float> life = Lives();
			float count = collapse.rockCount;
			Run("press Wait");
			Assert.Equal(count + collapse.rockGrown, collapse.rockCount);
			foreach (Unit u in Engine.playerUnits)
			{
				Assert.Equal(marks.Any(m => On(m, u)) ? collapse.rockDamage * (100 - u.defence) / 100 : 0, life[u] - u.life, 3);
				hurt |= u.life < life[u];
			}
			Turn();
			Assert.All(shadows, o => Assert.False(o));
			blocked |= marks.Any(m => Engine.tiles[(int)m.x, (int)m.z] is Rock);
		}
		Assert.True(hurt && blocked);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TheDragonsDeathSwitchesOnTheLightningThatSetsATreeOnFireEveryHalfMinute()
	{
		Start("Level5_1");
		LightningBolts bolts = Find<LightningBolts>();
		Func<int> burning = () => bolts.lightningPoses.Count(p => p.targetTree.FindChild("rotator").childCount > 0);
		Assert.Single(BossDragon.Dragons);
		for (int i = 0; i < 5000 && !bolts.lightningEnabled; i++) // the squad goes at the dragon
			if (Engine.IsControllIsFree()) Run("press Forward");
			else Play.Frames(1);
		Assert.Empty(BossDragon.Dragons);
		Assert.Equal(1, burning());
		Play.Frames(1000); // 20 s
		Assert.Equal(1, burning());
		for (int i = 0; i < 100 && burning() < 2; i++) Play.Frames(50); // half a minute on, a strike (if it finds a tree not on fire)
		Assert.Equal(2, burning());
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void AnUndoBringsBackTheEffectsStateAndItActsFromThatTurn()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level4_4", () => Find<Collapse>().rockCount = 10);
		Turn("press Forward"); // the hero picks up the hourglass
		Turn("press Wait");
		float count = Find<Collapse>().rockCount;
		List<Vector3> marks = Marks("RockShadow(Clone)");
		Assert.NotEmpty(marks);
		Turn("press Wait"); // the rocks fall, others are marked
		Assert.NotEqual(marks, Marks("RockShadow(Clone)"));
		Run("press UndoTurn");
		Turn("click confirmOk", "frames 100");
		Collapse collapse = Find<Collapse>();
		Assert.Equal(count, collapse.rockCount);
		Assert.Equal(marks, Marks("RockShadow(Clone)"));
		Turn("press Wait");
		Assert.Equal(count + collapse.rockGrown, collapse.rockCount);
		Assert.All(marks, m => Assert.DoesNotContain(m, Marks("RockShadow(Clone)")));
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void AnUndoKeepsTheSeasCountOfTurnsToItsNextWave()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level4_2");
		Turn("press Forward"); // the hero picks up the hourglass
		Turn("press Wait");
		Turn("press Wait");
		Run("press UndoTurn");
		Turn("click confirmOk", "frames 100"); // back to the second turn's end
		Assert.Equal(5, Hero.activeHero.x);
		Turn("press Wait");
		Assert.Equal(5, Hero.activeHero.x);
		Turn("press Wait", "frames 200"); // the fourth turn: the wave
		Assert.True(Hero.activeHero.x < 5);
		Assert.Empty(PlayerLoop.exceptions);
	}
}
