using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The tutorial battle Level0 as the start runs it, behind the expiry check (HeroHelper is removed after the
/// scene is built, before its Start), with a seeded Random.</summary>
public class BattleTests
{
	/// <summary>Starts Level0; board (if any) changes the scene before its first frame: units placed there start with it.</summary>
	internal static void Start(Action board, bool debug = false)
	{
		Action<string> behind = name => {
			Behind(name);
			HeroItems.current = new Dictionary<string, Item>(); // a new profile: no sword that a new game before it gave
			if (board != null) board();
		};
		PlayerLoop.sceneLoaded += behind;
		Engine.DoNotLoadFromStream(); // a new game, as the main menu starts it (not a saved one)
		Engine.isShowMenuDifficult = false; // a comics before it asked for the difficulty menu (a static)
		try { Play.Start("Level0", debug); } // (HeroItems is first read once the items are registered)
		finally { PlayerLoop.sceneLoaded -= behind; }
		foreach (ConsumeTypes type in Enum.GetValues(typeof(ConsumeTypes))) Consumes.SetCountOf(type, 0); // none left from an earlier test
		Global.difficultLevel = DifficultTypes.Normal;
		UnityEngine.Random.seed = 7;
		Run("frames 5");
	}

	/// <summary>The expiry check removed from a scene just built, before its Start.</summary>
	static void Behind(string scene)
	{
		foreach (HeroHelper h in Object.FindObjectsOfType(typeof(HeroHelper))) Object.DestroyImmediate(h);
	}

	internal static string Run(params string[] commands)
	{
		StringWriter output = new StringWriter();
		foreach (string c in commands) Play.Run(c, output);
		return output.ToString();
	}

	/// <summary>Presses the button and runs the turn it starts to its end (the engine free for the next command);
	/// returns the damage labels that it showed.</summary>
	internal static List<string> Turn(string press)
	{
		List<string> labels = new List<string>();
		Run(press);
		for (int i = 0; i < 1000 && !Engine.IsControllIsFree(); i++)
		{
			Play.Frames(1);
			foreach (GUIDamageLabel l in Object.FindObjectsOfType(typeof(GUIDamageLabel)))
				if (!labels.Contains(l.text + "@" + l.GetInstanceID())) { labels.Add(l.text + "@" + l.GetInstanceID()); }
		}
		return labels.ConvertAll(l => l.Substring(0, l.IndexOf('@')));
	}

	/// <summary>The unit that the scene placed on the cell (before its Start puts it on the field).</summary>
	internal static Unit Placed(int x, int z)
	{
		foreach (Unit u in Object.FindObjectsOfType(typeof(Unit)))
			if (u.transform.position == new Vector3(x, 0, z)) return u;
		return null;
	}

	/// <summary>The mouse over the world point (a unit's body: y 0.5; the ground: y 0).</summary>
	static void Mouse(float x, float y, float z)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(x, y, z));
		Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "mouse {0} {1}", p.x, p.y));
	}

	static void DoubleClick() { Run("mousedown", "mouseup", "frames 3", "mousedown", "mouseup", "frames 20"); }

	/// <summary>Drags what lies under the mouse at (x, y, z) to the ground cell (toX, toZ).</summary>
	static void Drag(float x, float y, float z, int toX, int toZ)
	{
		Mouse(x, y, z);
		Run("mousedown", "frames 15");
		Mouse(toX, 0, toZ);
		Run("frames 5", "mouseup");
		for (int i = 0; i < 1000 && !Engine.IsControllIsFree(); i++) Play.Frames(1);
	}

	/// <summary>Level0 with only its hero; then units ("Name x z") are placed: a known board.</summary>
	static void KnownBoard(params string[] units)
	{
		Start(() => {
			foreach (Unit u in Object.FindObjectsOfType(typeof(Unit)))
				if (!(u is Hero)) Object.DestroyImmediate(u.gameObject);
			foreach (string u in units)
			{
				string[] w = u.Split(' ');
				Scenes.Place(w[0], int.Parse(w[1]), int.Parse(w[2]));
			}
		});
	}

	/// <summary>The first goblin, dying, stands its ground before the hero.</summary>
	static void GoblinInFront()
	{
		Unit goblin = Placed(5, 10);
		goblin.transform.position = new Vector3(5, 0, 6);
		goblin.unitAI = AITypes.DoNotMove;
		goblin.life = 1;
	}

	static Unit At(int x, int z) { return Engine.tiles[x, z] as Unit; }

	[Fact]
	public void ForwardMovesTheSquadOneCellTheEnemiesAnswerAndTheColumnAdvances()
	{
		if (Fresh.Elsewhere(this)) return;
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

	[Fact]
	public void TheMouseDragsUnitsAndTheSquadDoubleClicksWaitAndSelects()
	{
		if (Fresh.Elsewhere(this)) return;
		Start(null);
		Unit hero = Hero.activeHero, dwarf = At(4, 5), archer = At(5, 4);
		Drag(5, 0.5f, 5, 5, 7);
		Assert.Same(hero, At(5, 7));
		Assert.Equal(1, Engine.turnNumber);
		Drag(4, 0.5f, 5, 5, 7);
		Assert.Same(dwarf, At(5, 7));
		Assert.Same(hero, At(4, 5));
		Assert.Equal(2, Engine.turnNumber);
		Drag(8, 0, 5, 8, 7);
		Assert.Same(hero, At(4, 6));
		Assert.Equal(3, Engine.turnNumber);
		Mouse(8, 0, 5);
		DoubleClick();
		for (int i = 0; i < 1000 && !Engine.IsControllIsFree(); i++) Play.Frames(1);
		Assert.Same(hero, At(4, 6));
		Assert.Equal(4, Engine.turnNumber);
		foreach (Unit u in new[] { hero, dwarf, archer })
		{
			Mouse(u.x, 0.5f, u.z);
			DoubleClick();
		}
		Assert.Equal(new[] { dwarf, archer }, Engine.selectUnits);
		Assert.False(hero.isUnitSelected);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void ATurnMovesTheEnemiesAndAttacksInInitiativeOrderWithLabelsAndSharedExperience()
	{
		if (Fresh.Elsewhere(this)) return;
		Start(() => {
			Placed(5, 10).transform.position = new Vector3(5, 0, 6);
			Placed(5, 17).life = 50; // the orc regenerates
		});
		Unit goblin = At(5, 6), hero = Hero.activeHero, killer = At(4, 5), orc = At(5, 17);
		Assert.Equal(new[] { "5", "12", "30", "25", "12" }, Turn("press Wait").GetRange(0, 5)); // the orc regenerates; the goblin, the hero, the dwarf, the healer
		Assert.Equal(new Vector3(4, 0, 6), goblin.transform.position);
		Assert.Equal(50 + orc.maxLife * orc.regeneration * 0.01f, orc.life, 3);
		Assert.True(goblin.life <= 0);
		Assert.Null(At(4, 6));
		Assert.Equal(hero.maxLife, hero.life);
		float share = Engine.activeObject.expGainForEnemy * LevelUpSettings.GetKoef(1, 1);
		foreach (Unit u in Engine.playerUnits) Assert.Equal(u == killer ? share * 1.2f : share, u.experience, 3);
		Run("frames 100");
		Assert.False(goblin);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TheDeadDropTheirItemsAFallenDwarfLeavesASoulAndAKnockoutTriggerFires()
	{
		if (Fresh.Elsewhere(this)) return;
		Start(() => {
			Placed(5, 10).transform.position = new Vector3(1, 0, 6); // the goblin, beside a lone dwarf
			Placed(4, 5).transform.position = new Vector3(1, 0, 5);
			Placed(5, 17).transform.position = new Vector3(6, 0, 6); // the orc with its bounty, the engine's drop table
			Placed(9, 17).transform.position = new Vector3(5, 0, 6); // the thief, who drops his own level up
			foreach (Unit u in new[] { Placed(1, 6), Placed(6, 6), Placed(5, 6) }) u.unitAI = AITypes.DoNotMove;
			Placed(1, 5).life = Placed(6, 6).life = Placed(5, 6).life = 1;
			Placed(6, 6).dropChance.chance = 100;
		});
		Unit dwarf = At(1, 5), hero = Hero.activeHero, healer = At(4, 4);
		Turn("press Wait");
		Run("frames 100");
		Assert.False(dwarf);
		Assert.DoesNotContain(dwarf, Engine.playerUnits);
		Assert.Single(Engine.activeSouls);
		Assert.Equal(1, Consumes.GetCountOf(ConsumeTypes.Soul));
		Assert.Equal("Consume5LevelUp", Engine.GetTriger(5, 6).name);
		Assert.Contains(Engine.activeObject.dropChance.dropItems, d => d.item.name == Engine.GetTriger(6, 6).name);
		Assert.True(hero.experience >= healer.experience + 100 * LevelUpSettings.GetKoef(1, 1)); // the orc's bounty
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void LevelsComeEveryThousandAndTheFifthForcesTheClassUpgrade()
	{
		if (Fresh.Elsewhere(this)) return;
		Start(() => {
			GoblinInFront();
			Placed(4, 5).level = 4;
			Placed(4, 5).experience = 990;
			Placed(6, 5).experience = 950;
		});
		Unit veteran = At(4, 5), dwarf = At(6, 5);
		Turn("press Wait");
		Assert.Equal(2, dwarf.level);
		Assert.Equal(950 + 50 * LevelUpSettings.GetKoef(1, 1) - 1000, dwarf.experience, 3);
		Assert.Equal(4, veteran.level);
		string menu = Run("show");
		Assert.Contains("name=upgrade1", menu);
		Assert.Contains("Button \"Ok\" name=upgradeOk rect=(612,584,120,40) depth=4 disabled", menu);
		Assert.False(Engine.IsControllIsFree());
		Run("click upgrade0", "click upgradeOk", "frames 200");
		Unit warrior = At(4, 5);
		Assert.Equal("DwarfWarrior", warrior.name);
		Assert.Equal(TeamTypes.Player, warrior.team);
		Assert.Equal(5, warrior.level);
		Assert.Equal(veteran.experience, warrior.experience);
		Assert.Contains(warrior, Engine.playerUnits);
		Assert.False(veteran);
		Assert.True(Engine.IsControllIsFree());
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TheHeroPicksAnAbilityAtItsFifthLevelAndLevelsOnAfterIt()
	{
		if (Fresh.Elsewhere(this)) return;
		Start(() => {
			GoblinInFront();
			Placed(5, 5).SetLevel(4);
			Placed(5, 5).experience = 990;
		});
		Hero hero = Hero.activeHero;
		Turn("press Wait");
		string menu = Run("show");
		Assert.Contains("name=upgrade2", menu);
		Assert.Contains("name=upgradeOk rect=(612,584,120,40) depth=4 disabled", menu);
		Run("click upgrade0", "click upgradeOk", "frames 200");
		Assert.Equal(5, hero.level);
		Assert.Equal((30 + 8) * Mathf.Pow(1 + Global.unitGrainByLevel, 4), hero.damage, 3); // the first level of Strength
		Assert.Equal("Strength1", hero.objectRender.transform.Find("Strength").renderer.sharedMaterial.name);
		Assert.True(Engine.IsControllIsFree());
		hero.AddExp(1000, hero.level, 0);
		Assert.Equal(6, hero.level);
		for (int i = 0; i < 4; i++) hero.AddExp(1000, hero.level, 0);
		Turn("press Wait"); // the tenth level: the second ability menu, with its own pictures only
		menu = Run("show");
		Assert.Contains("name=upgrade2", menu);
		Assert.DoesNotContain("name=upgrade3", menu);
		Run("click upgrade2", "click upgradeOk", "frames 200");
		Assert.Equal(10, hero.level);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void APickedUpParalysisStopsAGoblinAndACapturedDwarfServesTheBossUntilHitOrFreed()
	{
		if (Fresh.Elsewhere(this)) return;
		Start(() => {
			Placed(4, 4).transform.position = new Vector3(10, 0, 3); // the healer, out of everyone's reach
			Object.Instantiate(Prefabs.Get("Trigers/Consume9Paralyze"), new Vector3(5, 0, 6), Quaternion.identity);
		});
		Unit goblin = At(5, 10), healer = At(10, 3), dwarf = At(4, 5);
		Turn("press Forward");
		Assert.Equal(1, Consumes.GetCountOf(ConsumeTypes.Paralyze));
		Run("frames 30", "click consume9");
		Mouse(goblin.x, 0.5f, goblin.z);
		Run("mousedown", "mouseup", "frames 5");
		Assert.Equal(0, Consumes.GetCountOf(ConsumeTypes.Paralyze));
		Vector3 held = goblin.transform.position;
		for (int i = 0; i < 3; i++)
		{
			Turn("press Wait");
			Assert.Equal(held, goblin.transform.position);
		}
		Turn("press Wait");
		Assert.NotEqual(held, goblin.transform.position);

		healer.CaptureStart(TeamTypes.Boss, Time.time);
		dwarf.CaptureStart(TeamTypes.Boss, Time.time);
		Turn("press Wait");
		Assert.Equal(TeamTypes.Player, dwarf.team); // hit by its own squad
		for (int i = 1; i < Global.captureTurns; i++)
		{
			Assert.Equal(TeamTypes.Boss, healer.team);
			Turn("press Wait");
		}
		Assert.Equal(TeamTypes.Player, healer.team);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TheSpecialUnitsHealBlastBlockHatchAndLevelTheirGroup()
	{
		if (Fresh.Elsewhere(this)) return;
		Start(() => {
			Object.DestroyImmediate(Placed(5, 5).gameObject);
			Scenes.Place("Elder", 5, 5);
			Placed(4, 4).transform.position = new Vector3(10, 0, 3);
			Placed(4, 5).life = 40;
			Placed(4, 12).transform.position = new Vector3(6, 0, 6); // the rock
			Placed(2, 18).transform.position = new Vector3(3, 0, 7); // the egg, in the bomber's blast
			Placed(6, 16).transform.position = new Vector3(4, 0, 6); // the bomber
			foreach (Unit u in new[] { Placed(3, 7), Placed(4, 6) }) { u.life = 1; u.unitAI = AITypes.DoNotMove; }
		});
		Unit elder = Hero.activeHero, dwarf = At(4, 5), rock = At(6, 6), bomber = At(4, 6), camp = At(4, 21);
		Assert.Equal(3, camp.level);
		Assert.Equal(40 * Mathf.Pow(1 + Global.unitGrainByLevel, 2), camp.life, 3);
		Turn("press Wait");
		Assert.Equal(40 + elder.damage - 30 * 0.95f, dwarf.life, 3); // the elder's heal, then the bomber's blast
		Assert.Equal(elder.maxLife - 30, elder.life, 3);
		Unit spider = At(3, 7);
		Assert.Equal("Spider", spider.name);
		Assert.Equal(2, spider.level);
		Assert.Equal(TeamTypes.Enemy1, spider.team);
		Turn("press Forward");
		Assert.False(bomber);
		Assert.Equal("Dwarf", At(6, 5).name); // the rock holds it back
		Assert.Equal(500, rock.life);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void EachAttackAreaHitsItsCells()
	{
		if (Fresh.Elsewhere(this)) return;
		KnownBoard("Goblin 5 12", "Dwarf 5 11", "Dwarf 4 12", "Dwarf 6 12", "Dwarf 5 13", "Dwarf 4 11", "Dwarf 6 13", "Dwarf 5 14");
		Unit goblin = At(5, 12);
		goblin.critical = 0;
		var cases = new (AttackTypes type, int range, string cells)[] {
			(AttackTypes.Point, 1, "4,11"), // all alike: the first found
			(AttackTypes.Cross5, 1, "4,12 5,11 5,13 6,12"),
			(AttackTypes.Explosion9, 1, "4,11 4,12 5,11 5,13 6,12 6,13"),
			(AttackTypes.AllAround, 1, "4,11 4,12 5,11 5,13 6,12 6,13"),
			(AttackTypes.Line, 3, "5,13 5,14"),
			(AttackTypes.Slash2, 1, "5,13 6,13"),
			(AttackTypes.Slash3, 1, "5,13 6,12 6,13"),
			(AttackTypes.FwdPointFirst, 3, "5,11"), // the enemy's forward is the squad's back
			(AttackTypes.FwdLineRange, 3, "5,13 5,14"),
			(AttackTypes.FwdPointInit, 3, "5,14"),
		};
		foreach (var c in cases)
		{
			foreach (Unit u in Engine.playerUnits) { u.maxLife = u.life = 1000; u.dexterity = 0; }
			goblin.attackType = c.type;
			goblin.hitRange = c.range;
			int dead;
			float time = Time.time;
			goblin.Attack(out dead, ref time);
			List<string> hit = Engine.playerUnits.FindAll(u => u.life < 1000).ConvertAll(u => u.x + "," + u.z);
			hit.Sort(StringComparer.Ordinal);
			Assert.True(c.cells == string.Join(" ", hit), c.type + ": " + string.Join(" ", hit));
		}
	}

	[Fact]
	public void CritsDodgesShieldsDefencesBuffersAndSelectionChangeTheBlow()
	{
		if (Fresh.Elsewhere(this)) return;
		KnownBoard("Goblin 4 12", "GoblinShield 4 13", "Goblin 5 12", "GoblinDrummer 5 13", "Goblin 6 12", "GoblinHorn 6 13",
			"Dwarf 4 11", "Dwarf 5 11", "Dwarf 6 11");
		Unit goblin = At(5, 12), dwarf = At(5, 11);
		Func<Unit, int, float> blow = (attacker, critical) => { // the life that the squad lost
			foreach (Unit u in Engine.playerUnits) { u.maxLife = u.life = 1000; u.dexterity = 0; }
			foreach (Unit u in Engine.activeUnits) u.critical = u == attacker ? critical : 0;
			int dead;
			float time = Time.time, before = 0;
			foreach (Unit u in Engine.playerUnits) before += u.life;
			attacker.Attack(out dead, ref time);
			foreach (Unit u in Engine.playerUnits) before -= u.life;
			return before;
		};
		Unit left = At(4, 12);
		left.dexterity = goblin.dexterity = 0;
		goblin.Select(); // the squad strikes the selected enemy first
		int hit;
		float now = Time.time;
		At(4, 11).Attack(out hit, ref now);
		Assert.Equal(left.maxLife, left.life);
		Assert.True(goblin.life < goblin.maxLife);
		goblin.UnSelect();
		Assert.Equal(goblin.damage * 0.95f, blow(goblin, 0), 3); // the dwarf's defence: 5 %
		Assert.Equal(goblin.damage * Global.criticalCoef * 0.95f, blow(goblin, 100), 3);
		dwarf.dexterity = 100;
		Assert.Equal(Time.time + Global.activeObj.aniAvoid.length, dwarf.InputDamage(10, DamageTypes.Physic, Time.time, false), 3);
		Assert.Equal(1000, dwarf.life); // dodged
		dwarf.dexterity = 0;
		dwarf.defenceShield = 6;
		dwarf.InputDamage(10, DamageTypes.Physic, Time.time, false);
		Assert.Equal(1000 - 4 * 0.95f, dwarf.life, 3);
		Assert.Equal(0, dwarf.defenceShield);

		blow(At(4, 13), 0);
		Assert.Equal(At(4, 13).damage, At(4, 12).defenceShield, 3);
		blow(At(5, 13), 0);
		Assert.Equal(At(5, 13).damage, goblin.damageBuff, 3);
		Assert.Equal((goblin.damage + At(5, 13).damage) * 0.95f, blow(goblin, 0), 3);
		Assert.Equal(At(6, 12).damage * 0.95f, blow(At(6, 13), 0), 3); // the horn's turn for the goblin before it
	}

	[Fact]
	public void TheSquadKeepsFourRowsAndTheColumnAdvancesOverEmptyRearRows()
	{
		if (Fresh.Elsewhere(this)) return;
		KnownBoard("Dwarf 5 4", "Dwarf 5 6", "Dwarf 5 7", "Dwarf 5 8");
		Run("frames 25"); // past the level's fade, that hides the GUI
		Turn("press Forward");
		string[] phrases = (string[])typeof(Engine).GetField("noWayMessages", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		Assert.Contains(GUI.controls, c => c.kind == "Label" && Array.IndexOf(phrases, c.text) >= 0);
		Assert.Equal("Dwarf", At(5, 8).name);
		Assert.Equal(4, Engine.activeObject.z);

		KnownBoard();
		Turn("press Wait");
		Assert.Equal(5, Engine.activeObject.z);
		Turn("press Wait");
		Assert.Equal(5, Engine.activeObject.z);
		Assert.Equal(1, Engine.forwardTurnNumber);
	}

	[Fact]
	public void TheSquadStopsAtTheBorderOfTheField()
	{
		if (Fresh.Elsewhere(this)) return;
		Start(null, true);
		Run("key K", "frames 30"); // a development build's K: no enemies left
		Turn("press Right"); // past the rock
		for (int i = 0; i < Engine.activeObject.height; i++) Turn("press Forward");
		Assert.Equal(Engine.activeObject.height, Hero.activeHero.z);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void UnitsAttackInInitiativeOrderTheHigherLevelFirst()
	{
		if (Fresh.Elsewhere(this)) return;
		Start(null);
		Turn("press Wait");
		List<Unit> order = Engine.activeUnits;
		Assert.Contains(order, u => u.level == 3);
		for (int i = 1; i < order.Count; i++)
			Assert.True(order[i - 1].initiative > order[i].initiative || order[i - 1].initiative == order[i].initiative && order[i - 1].level >= order[i].level,
				order[i - 1].name + " before " + order[i].name);
	}

	[Fact]
	public void TheHudShowsHealthBarsTheSpeedOrderHintArrowsAndTheUnitDescription()
	{
		if (Fresh.Elsewhere(this)) return;
		Start(null);
		Hero hero = Hero.activeHero;
		hero.life = 20;
		Consumes.SetCountOf(ConsumeTypes.Heal, 1);
		Turn("press Wait"); // the hero ends it below a third of its life, with a heal at hand
		Func<string, bool> shown = texture => GUI.controls.Exists(c => c.text == texture);
		bool arrow = false;
		for (int i = 0; i < 80 && !arrow; i++) arrow = Run("frames 1") == "" && shown("texUpgradeArrow");
		Assert.True(arrow);
		Assert.Contains(GUI.controls, c => c.text == "texHBFront" && Math.Abs(c.rect.width - 58 * hero.lifePart) < 0.5f);
		Assert.Equal(Engine.activeUnits.FindAll(u => u.isUnitDesrc).Count, GUI.controls.FindAll(c => c.text == "texHBBack").Count);
		Global.difficultLevel = DifficultTypes.Hard;
		for (int i = 0; i < 80 && arrow; i++) arrow = !(Run("frames 1") == "" && shown("texUpgradeArrow"));
		Assert.True(arrow);

		Run("press ShowSpeed");
		Rect enemyRect = new Rect(Engine.activeRect.x, Engine.activeRect.y + 2, Engine.activeRect.width, 12);
		Unit fastest = Engine.activeUnits.Find(u => u.isUnitDesrc && enemyRect.Contains(u.pos));
		GUIControl first = GUI.controls.Find(c => c.kind == "Label" && c.text == "1");
		Assert.Equal(Camera.main.WorldToScreenPoint(fastest.transform.position).x, first.rect.x, 0);
		Assert.Contains(GUI.controls, c => c.kind == "Label" && c.text == "2");

		string description = Run("clickon Goblin", "show");
		Assert.Contains("Label \"Goblin\" rect=(10,10,320,240) depth=6", description);
		Assert.Contains("Toggle [ ] \"\" name=infoPin", description);
		string full = Run("click infoPin", "click infoFull", "show");
		Assert.Contains("Box \"Информация\"", full);
		Assert.Contains("Button \"Нанять\" name=infoHire rect=(132,104,126,40) depth=4 disabled", full); // no soul to hire it with
		string pinned = Run("click infoClose", "show");
		Assert.Contains("Toggle [x] \"\" name=infoPin", pinned);
		Assert.Contains("Label \"Goblin\" rect=(10,10,320,240) depth=6", pinned);
		Run("click infoPin");
		Assert.False(DescrMonoBeh.isPin);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TheHerosDeathEndsTheGameInTheLoadWindowWhoseUndoRestoresTheTurnBefore()
	{
		if (Fresh.Elsewhere(this)) return;
		Start(() => {
			Unit goblin = Placed(5, 10);
			goblin.transform.position = new Vector3(5, 0, 6);
			goblin.unitAI = AITypes.DoNotMove;
			goblin.maxLife = goblin.life = 1000;
			goblin.damage = 1;
		});
		Consumes.SetCountOf(ConsumeTypes.TurnBack, 1);
		Hero hero = Hero.activeHero;
		Turn("press Wait");
		float firstTurn = At(5, 6).life;
		Turn("press Wait");
		Unit goblin = At(5, 6);
		goblin.damage = 1000;
		goblin.critical = hero.dexterity = 0;
		Run("press Wait");
		bool phrase = false;
		for (int i = 0; i < 300 && !Engine.activeObject.GetComponent<MenuLoad>(); i++)
			phrase |= Run("frames 1") == "" && GUI.controls.Exists(c => c.text == ClientSQL.GetTranslate("ГЕРОЙ КОНТУЖЕН"));
		Assert.True(phrase);
		Assert.True(hero.life <= 0);
		string load = Run("frames 5", "show");
		Assert.Contains("Button \"" + ClientSQL.GetTranslate("Ход назад") + "(-1)\" name=load", load);
		PlayerLoop.sceneLoaded += Behind; // the undo loads the level again
		try { Run("click load" + ClientSQL.GetTranslate("Ход назад"), "click confirmOk", "frames 200"); }
		finally { PlayerLoop.sceneLoaded -= Behind; }
		Assert.NotSame(hero, Hero.activeHero); // the level again, as the last turn but one left it (the fatal one saved nothing)
		Assert.True(Hero.activeHero.life > 0);
		Assert.Equal(firstTurn, At(5, 6).life);
		Assert.Equal(0, Consumes.GetCountOf(ConsumeTypes.TurnBack));
		Assert.Empty(PlayerLoop.exceptions);
	}
}
