using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The triggers of Level1_2 as the start runs it, behind the expiry check: the squad walks forward over a
/// trigger of every kind, a row a turn (example/Level1_2.cs); then the rules of DynamicTriger.</summary>
public class TrigerTests
{
	/// <summary>Battle levels begin behind the expiry check (HeroHelper removed before its Start), a level loaded again
	/// too.</summary>
	static TrigerTests()
	{
		PlayerLoop.sceneLoaded += name => {
			foreach (HeroHelper h in Object.FindObjectsOfType(typeof(HeroHelper))) Object.DestroyImmediate(h);
		};
	}

	/// <summary>Starts Level1_2 anew (no save to load) with no consumables and the achievement Secret not begun.</summary>
	static void Start()
	{
		Engine.DoNotLoadFromStream();
		Play.Start("Level1_2", false);
		Global.difficultLevel = DifficultTypes.Normal;
		UnityEngine.Random.seed = 7;
		Achievements.current.Remove("Secret");
		foreach (ConsumeTypes t in new[] { ConsumeTypes.TurnBack, ConsumeTypes.Heal, ConsumeTypes.Mine })
			Consumes.SetCountOf(t, 0);
		Play.Frames(5);
	}

	static void Run(params string[] commands)
	{
		foreach (string c in commands) Play.Run(c, TextWriter.Null);
	}

	/// <summary>Runs frames until the engine is free, closing the bat's messages that hold it.</summary>
	static void Settle()
	{
		for (int i = 0; i < 3000 && !Engine.IsControllIsFree(); i++)
		{
			Play.Frames(1);
			if (GUI.controls.Any(g => g.text == "Continue")) Run("click Continue");
		}
		Play.Frames(30);
	}

	static void Walk(int turns)
	{
		for (int t = 0; t < turns; t++)
		{
			Run("press Forward");
			Settle();
		}
	}

	/// <summary>Runs up to n frames until the GUI draws a control that matches.</summary>
	static GUIControl Drawn(Func<GUIControl, bool> match, int n)
	{
		for (int i = 0; i < n; i++, Play.Frames(1))
		{
			GUIControl c = GUI.controls.FirstOrDefault(match);
			if (c != null) return c;
		}
		return null;
	}

	static T Find<T>(string name) where T : Component
	{
		return Object.FindObjectsOfType(typeof(T)).Cast<T>().FirstOrDefault(c => c.name == name);
	}

	[Fact]
	public void TheFirstRowGivesExperienceAnEffectAndAchievementProgressAndTheCampfireStays()
	{
		if (Fresh.Elsewhere(this)) return;
		Start();
		Triger campfire = Engine.GetTriger(4, 6);
		Walk(1);
		Assert.Equal((int)DifficultTypes.Normal + 1, Achievements.current["Secret"].progress); // AddAchievement
		Assert.Equal(2, Hero.activeHero.level); // AddExp
		Assert.Null(Engine.GetTriger(5, 6));
		Assert.NotNull(Find<Transform>("EffectFire(Clone)")); // the base Triger's effect, on its cell
		Assert.Equal(new Vector3(4, 0, 6), Find<Transform>("EffectFire(Clone)").position);
		Assert.Same(campfire, Engine.GetTriger(4, 6));
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TheSecondRowPicksUpAMineShowsTheSplashAndStartsTheBossStateAndTheScoutCrushesAPickup()
	{
		if (Fresh.Elsewhere(this)) return;
		Start();
		Walk(2);
		Assert.Equal(1, Consumes.GetCountOf(ConsumeTypes.Mine)); // AddConsume, by the hero
		Assert.Equal(0, Consumes.GetCountOf(ConsumeTypes.Heal)); // AddConsume, under the goblin scout
		Assert.Null(Find<AddConsume>("Consume3Heal"));
		Assert.True(Engine.isBoss); // StartBossState
		Assert.NotNull(Drawn(c => c.kind == "Texture" && c.text == "splashMap", 100)); // ShowSplashTexture
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TheThirdRowChangesTheMovieAndADwarfSpeaksThenTheHeroSpeaksInTheFilm()
	{
		if (Fresh.Elsewhere(this)) return;
		Start();
		MovieControll.instance.LoadMovie("Clouds");
		Walk(2);
		Run("press Forward");
		Assert.NotNull(Drawn(c => c.text == "Что-то здесь не так...", 300)); // ShowHintOn, Toking
		Assert.NotNull(Object.FindObjectOfType<Toking>());
		Settle();
		Assert.Equal("Lava", MovieControll.instance.movie.name); // VideoCanger
		Run("press Forward");
		Assert.NotNull(Drawn(c => c.text == "Гоблины впереди! Держать строй!", 300)); // ShowHintOn, the film
		Assert.True(Helper.activeHelper.isHelperShowing);
	}

	[Fact]
	public void AMovieTrigerOutsideTheActiveAreaStillChangesTheMovieAndFreesTheEngine()
	{
		if (Fresh.Elsewhere(this)) return;
		Start();
		Triger rain = Scenes.PlaceTriger("VideoRain", 0, 7); // its row's edge: off the active area, so off at its Start
		Play.Frames(1);
		Assert.False(rain.gameObject.activeSelf);
		Walk(2);
		Assert.Equal("Rain", MovieControll.instance.movie.name);
		Assert.True(Engine.IsControllIsFree());
	}

	[Fact]
	public void TheBatPresentsTheSpiderEggWhenTheSquadReachesItsRow()
	{
		if (Fresh.Elsewhere(this)) return;
		Start();
		Walk(4);
		Run("press Forward");
		GUIControl message = Drawn(c => c.kind == "Button" && c.text.EndsWith("SpiderEgg! "), 400);
		Assert.NotNull(message); // UnitPresentation: one of its openings, the unit's name and its hint
		for (int x = 1; x <= Engine.activeObject.width; x++)
			Assert.Null(Engine.GetTriger(x, 10));
	}

	[Fact]
	public void TheBossAndTheDragonArrive()
	{
		if (Fresh.Elsewhere(this)) return;
		Start();
		Walk(6);
		Unit orc = Engine.tiles[5, 16] as Unit; // AddBoss, five rows ahead of its trigger
		Assert.Equal("OrcChief", orc.name);
		Assert.Equal(TeamTypes.Boss, orc.team);
		Assert.True(orc.transform.GetChild(0).gameObject.activeSelf);
		Walk(1);
		Unit dragon = Engine.tiles[5, 17] as Unit; // AddBossDragon: shown and on its team at the turn's end
		Assert.IsType<BossDragon>(dragon);
		Assert.Equal(TeamTypes.Boss, dragon.team);
		Assert.True(dragon.transform.GetChild(0).gameObject.activeSelf);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void AMinePlacedOnAFreeCellKillsTheScoutThatStepsOnIt()
	{
		if (Fresh.Elsewhere(this)) return;
		Start();
		Walk(4);
		Unit scout = Engine.tiles[9, 10] as Unit;
		scout.dexterity = 0; // no dodge
		Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(9, 0, 9));
		Run("click consume8", "mouse " + p.x + " " + p.y, "mousedown", "mouseup");
		DealDamage mine = Engine.GetTriger(9, 9) as DealDamage;
		Assert.Equal(LevelUpSettings.GetMaxLife(Hero.activeHero.level) * 1.5f, mine.damage_);
		Assert.Equal(0, Consumes.GetCountOf(ConsumeTypes.Mine));
		Walk(1);
		Assert.True(scout == null || scout.life <= 0);
		Assert.Null(Engine.GetTriger(9, 9));
		Assert.Empty(PlayerLoop.exceptions); // the scout dies after the engine's loop over the moving units
	}

	[Fact]
	public void UndoBringsBackTheTrigersOfTheSavedTurnOnly()
	{
		if (Fresh.Elsewhere(this)) return;
		Start();
		Walk(4);
		Assert.Null(Engine.GetTriger(5, 9)); // HintFilm fired in the fourth turn
		Run("click consume2", "click confirmOk");
		Settle();
		Assert.Equal(0, Engine.turnNumber); // the level was loaded again from the third turn's save
		Assert.Equal("HintFilm", Engine.GetTriger(5, 9).name);
		Assert.IsType<UnitPresentation>(Engine.GetTriger(7, 10));
		Assert.Null(Engine.GetTriger(5, 6)); // fired before the save: not back
		Assert.Null(Engine.GetTriger(5, 8));
		Assert.Equal("Campfire", Engine.GetTriger(4, 6).name); // the scene's own, never saved
		Assert.Empty(PlayerLoop.exceptions);
		Engine.DoNotLoadFromStream();
	}

	[Fact]
	public void TheCheckpointSavesItsTurnWhichTheLoadWindowListsAndLoads()
	{
		if (Fresh.Elsewhere(this)) return;
		Start();
		Walk(4); // a dwarf on the checkpoint (4, 9): at the turn's end check.dat, and the label
		Assert.NotNull(Object.FindObjectsOfType(typeof(GUIBigLabel)).Cast<GUIBigLabel>().FirstOrDefault(l => l.text == "КОНТРОЛЬНАЯ ТОЧКА"));
		Assert.Null(Engine.GetTriger(4, 9));
		Walk(1);
		Run("press Menu", "click menuLoading", "click Checkpoint (turn 2)", "click confirmLoading");
		Settle();
		Assert.Equal(9, Hero.activeHero.z);
		Assert.Null(Engine.GetTriger(4, 9)); // fired before its save
		Assert.Empty(PlayerLoop.exceptions);
		Engine.DoNotLoadFromStream();
	}

	// The rules of DynamicTriger.

	[Fact]
	public void RemoveFromArraysUnregistersEveryCellAndLeavesTheOthers()
	{
		if (Fresh.Elsewhere(this)) return;
		Start();
		Triger points = Scenes.PlaceTriger("ExpBonus", 8, 8);
		points.activationType = ActivationTypes.OnSelectPoints;
		points.activePoints = new[] { new Vector3(1, 0, 0), new Vector3(0, 0, 1), new Vector3(-2, 0, 0) };
		Play.Frames(1);
		DynamicTriger line = (DynamicTriger)Engine.GetTriger(1, 10);
		TrigerContainer shared = (TrigerContainer)Engine.GetTriger(6, 8); // MovieLava and a point of the copy
		Triger lava = shared.trigerList[0];
		((DynamicTriger)points).RemoveFromArrays();
		line.RemoveFromArrays();
		foreach (Vector2 c in new[] { new Vector2(8, 8), new Vector2(9, 8), new Vector2(8, 9) })
			Assert.Null(Engine.GetTriger((int)c.x, (int)c.y));
		Assert.Same(lava, shared.trigerList.Single());
		for (int x = 1; x <= Engine.activeObject.width; x++)
			Assert.Null(Engine.GetTriger(x, 10));
	}

	[Fact]
	public void ATrigerIsSavedOnceAndRestoredByNameWithItsPayloadAndAnUnknownOneIsSkipped()
	{
		if (Fresh.Elsewhere(this)) return;
		Start();
		DynamicTriger line = (DynamicTriger)Engine.GetTriger(1, 10);
		DealDamage mine = (DealDamage)Scenes.PlaceTriger("MineConsume", 8, 9);
		mine.damage_ = 77;
		AddAchievement stone = (AddAchievement)Engine.GetTriger(6, 6);
		stone.name = "Unknown";
		MemoryStream s = new MemoryStream();
		int saved = 0;
		for (int x = 1; x <= Engine.activeObject.width; x++)
			saved += line.Serialize(x, 10, s);
		saved += stone.Serialize(6, 6, s) + mine.Serialize(8, 9, s) + mine.Serialize(9, 9, s);
		Assert.Equal(3, saved);
		byte[] data = s.ToArray();
		int index = 0;
		Triger presentation = Serializer.GetTriger(ref index, data), unknown = Serializer.GetTriger(ref index, data);
		DealDamage copy = (DealDamage)Serializer.GetTriger(ref index, data);
		Assert.Equal(data.Length, index);
		Assert.IsType<UnitPresentation>(presentation);
		Assert.Equal(new Vector3(2, 0, 10), presentation.transform.position);
		Assert.Null(unknown);
		Assert.Equal("MineConsume", copy.name);
		Assert.Equal(77, copy.damage_);
		Assert.Equal(new Vector3(8, 0, 9), copy.transform.position);
	}

	[Fact]
	public void DeleteTakesTheTrigerOffTheBoardAndASecondDeleteDoesNothing()
	{
		if (Fresh.Elsewhere(this)) return;
		Start();
		DynamicTriger line = (DynamicTriger)Engine.GetTriger(1, 10);
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try
		{
			line.Delete();
			line.Delete();
		}
		finally { Console.SetOut(console); }
		Play.Frames(1);
		Assert.True(line == null);
		for (int x = 1; x <= Engine.activeObject.width; x++)
			Assert.Null(Engine.GetTriger(x, 10));
		Assert.DoesNotContain("Error!", output.ToString());
	}
}
