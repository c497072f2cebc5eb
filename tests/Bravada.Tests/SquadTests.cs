using System;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The squad in battle (consumables, items, vendor, treasure, mortar, save and undo, the menus in a level)
/// as the start runs it, behind the expiry check, with a seeded Random and no consumables, items or money carried in.</summary>
public class SquadTests
{
	/// <summary>Every level built, the first and those that a load or an undo builds again, begins behind the expiry check.</summary>
	static SquadTests()
	{
		PlayerLoop.sceneLoaded += name => {
			foreach (HeroHelper h in Object.FindObjectsOfType(typeof(HeroHelper))) Object.DestroyImmediate(h);
		};
	}

	/// <summary>Starts the scene as a new game; board (if any) changes it before its first frame.</summary>
	static void Start(string scene, Action board = null, bool keepProfile = false, bool debug = false)
	{
		Action<string> setup = name => {
			HeroItems.ReLoadProgress();
			if (board != null) board();
		};
		if (!keepProfile) Directory.files.Clear();
		Engine.moneySetFromData(0);
		PlayerLoop.sceneLoaded += setup;
		Engine.DoNotLoadFromStream(); // a new game (static state of earlier tests: a load, a comics' difficulty menu)
		Engine.isShowMenuDifficult = false;
		try { Play.Start(scene, debug); }
		finally { PlayerLoop.sceneLoaded -= setup; }
		foreach (ConsumeTypes t in Enum.GetValues(typeof(ConsumeTypes))) Consumes.SetCountOf(t, 0);
		Global.difficultLevel = DifficultTypes.Normal;
		UnityEngine.Random.seed = 7;
		Run("frames 30"); // the screen fades in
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

	/// <summary>The mouse over the ground cell x, z.</summary>
	static void Mouse(int x, int z)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(x, 0, z));
		Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "mouse {0} {1}", p.x, p.y));
	}

	static int Count(string name) { return PlayerLoop.SceneObjects().FindAll(o => o.name == name).Count; }

	static Unit At(int x, int z) { return Engine.tiles[x, z] as Unit; }

	[Fact]
	public void TheChestOpensOnceForTheSquadAndDropsItsItem()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level1_1");
		Turn("press Forward");
		Engine.activeObject.RemoveAllEnemies();
		Unit hero = Hero.activeHero, chest = At(2, 6);
		hero.life = 50;
		Turn("press Right -1");
		Assert.False(chest);
		Assert.Equal(65, hero.life, 3); // healed once: the units before the chest in initiative order do not attack again
		Assert.Contains("Button \"Взять\"", Run("show"));
		Assert.Equal(1, HeroItems.current["Сylinder_hat"].quality);
		Assert.Empty(PlayerLoop.exceptions);

		Start("Level1_1", null, true); // the same chest again: the engine's drop instead
		Turn("press Forward");
		Turn("press Right -1");
		Assert.Contains(Object.FindObjectsOfType(typeof(AddConsume)), o => ((AddConsume)o).x == 2 && ((AddConsume)o).z == 6);
		Assert.DoesNotContain("Взять", Run("show"));
	}

	[Fact]
	public void TheVendorSellsAConsumableAtOnceAndAnItemAfterTheConfirm()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level1_1");
		Assert.DoesNotContain("vendor(", Run("show")); // six rows ahead
		Turn("press Forward");
		Run("click vendor(1.0, 0.0, 10.0)");
		Assert.NotNull(Vendor.activeVendor);
		Assert.Contains("Недостаточно денег", Run("click vendorGoodIronHelm", "show"));
		Run("click infoOk");
		Engine.moneySetFromData(70);
		Run("click vendorGoodHeal");
		Assert.Equal(2, Consumes.GetCountOf(ConsumeTypes.Heal));
		Assert.Equal(60, Engine.money);
		Run("click vendorClose");
		Assert.Null(Vendor.activeVendor);
		Run("click vendor(1.0, 0.0, 10.0)", "click vendorGoodIronHelm");
		Assert.False(HeroItems.current.ContainsKey("IronHelm"));
		Run("click Да");
		Assert.Equal(2, HeroItems.current["IronHelm"].quality);
		Assert.Equal(10, Engine.money);
		Assert.Null(Vendor.activeVendor);
		Assert.Contains("Button \"Взять\"", Run("frames 5", "show"));
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void ASquadCrewFiresTheMortarAtTheClickedCellAndAGoblinCrewFiresOnItsOwn()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level1_1");
		Unit bombard = At(2, 14);
		Turn("press Forward");
		Assert.DoesNotContain("mortire(", Run("show"));
		Turn("press ForwardRight"); // a dwarf beside the mortar; the goblins' mortar fires at the squad
		Assert.Equal(1, Count("BulletShadow(Clone)"));
		Run("click mortire(8.0, 0.0, 8.0)", "mousedown 1", "mouseup 1"); // a right click cancels the aim
		Assert.False(Consumes.isUseState);
		Run("click mortire(8.0, 0.0, 8.0)");
		Assert.True(Consumes.isUseState);
		Mouse(2, 14);
		Turn("mousedown", "mouseup");
		Assert.False(Consumes.isUseState);
		Assert.Equal(2, Count("BulletShadow(Clone)"));
		Assert.True(bombard);
		Turn("press Wait"); // the shells fall
		Assert.False(bombard);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TheMortarClickedWhileATurnRunsIsNotTakenToAim()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level1_1");
		Turn("press Forward");
		Turn("press ForwardRight"); // a dwarf beside the mortar
		Run("press Wait");
		Assert.False(Engine.IsControllIsFree());
		Mouse(8, 8);
		Assert.DoesNotContain("Box \"Мортира\"", Run("mousedown", "mouseup", "show"));
		Assert.Null(Mortire.activeMortire);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void UndoTurnBringsBackTheTurnBeforeWithItsUnitsTriggersEffectsAndConsumables()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level1_1");
		Assert.DoesNotContain("confirmOk", Run("press UndoTurn", "show")); // no TurnBack yet
		Turn("press Forward");
		Turn("press Right");
		Vector3 hero = Hero.activeHero.transform.position, goblin = At(5, 8).transform.position;
		Assert.Equal(1, Count("BulletShadow(Clone)"));
		Turn("press Right", "frames 50"); // the shell falls, the dwarf picks up the level-up
		Assert.Equal(0, Count("BulletShadow(Clone)"));
		Assert.Equal(1, Consumes.GetCountOf(ConsumeTypes.LevelUp));
		Assert.Contains("Применить предмет отмена хода?", Run("press UndoTurn", "show"));
		Turn("click confirmOk", "frames 100");
		Assert.Equal("Level1_1", Application.loadedLevelName);
		Assert.Equal(hero, Hero.activeHero.transform.position);
		Assert.Equal(goblin, At(5, 8).transform.position);
		Assert.Equal(1, Count("BulletShadow(Clone)"));
		Assert.Equal(1, Count("Consume5LevelUp"));
		Assert.Equal(new[] { 0, 1, 0 }, new[] { Consumes.GetCountOf(ConsumeTypes.TurnBack), Consumes.GetCountOf(ConsumeTypes.Heal), Consumes.GetCountOf(ConsumeTypes.LevelUp) });
		Assert.Equal(1, Engine.forwardTurnNumber);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void ADevelopmentBuildQuickSavesLoadsTheLastSaveAndRemovesTheEnemies()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level0", null, false, true);
		Turn("press Forward");
		Vector3 hero = Hero.activeHero.transform.position;
		Turn("press QuickSave");
		Assert.True(File.Exists("save/" + Global.profile + "/save.dat"));
		Turn("press Forward");
		Turn("press LoadLast", "frames 100");
		Assert.Equal(hero, Hero.activeHero.transform.position);
		Assert.Equal(1, Engine.forwardTurnNumber);
		Assert.Equal("tutorialMusic", SoundMaster.activeObj.MusicSource.clip.name); // the save holds it as it was loaded

		Stream save = File.Create("save/" + Global.profile + "/save.dat"); // a save of a later version
		Serializer.SerializeString("2.0", save);
		Assert.Contains("The save game version is incorrect", Turn("press LoadLast", "frames 100"));
		Assert.Equal(hero, Hero.activeHero.transform.position);

		Turn("key K", "frames 10");
		Assert.DoesNotContain(Engine.activeUnits, u => u.team == TeamTypes.Enemy1);
		Assert.Empty(PlayerLoop.exceptions);
	}

	/// <summary>Clicks the consumable's button, then the unit (a mouse click over it).</summary>
	static string UseOn(ConsumeTypes type, string unit)
	{
		return Turn("click consume" + (int)type, "clickon " + unit, "show");
	}

	[Fact]
	public void ConsumablesOnUnitsHealLevelShieldParalyzeAndBombThenWaitTheirCooldown()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level0");
		foreach (ConsumeTypes t in new[] { ConsumeTypes.Heal, ConsumeTypes.LevelUp, ConsumeTypes.Shield, ConsumeTypes.Paralyze, ConsumeTypes.Bomd })
			Consumes.SetCountOf(t, 1);
		Consumes.SetCountOf(ConsumeTypes.Heal, 2);
		Unit hero = Hero.activeHero, archer = At(5, 4), goblin = At(5, 10);
		hero.life = 20;
		UseOn(ConsumeTypes.Heal, "Hero");
		Assert.Equal(hero.maxLife, hero.life); // healed by the max life of its level
		Assert.Equal(1, Consumes.GetCountOf(ConsumeTypes.Heal));
		Assert.DoesNotContain("name=consume3 ", Run("show")); // its cooldown: a label, not a button
		UseOn(ConsumeTypes.LevelUp, "DwarfArcher");
		Assert.Equal(2, archer.level);
		UseOn(ConsumeTypes.Shield, "Hero");
		Assert.Equal(LevelUpSettings.GetMaxLife(1) * 0.5f, hero.defenceShield, 3);

		Assert.Contains("Выберите другую цель", Run("click consume9", "clickon Hero", "show"));
		Run("click infoOk");
		Assert.Equal(1, Consumes.GetCountOf(ConsumeTypes.Paralyze));
		UseOn(ConsumeTypes.Paralyze, "Goblin");
		Assert.Equal(0, Consumes.GetCountOf(ConsumeTypes.Paralyze));
		Assert.Equal(1, Count("EffectParalize(Clone)"));

		Turn("press Wait");
		Assert.Contains("name=consume3 ", Run("show")); // the cooldown has passed
		Assert.Equal(10, goblin.z); // paralysed
		UseOn(ConsumeTypes.Bomd, "Goblin");
		Run("frames 60");
		Assert.False(goblin);
		Assert.Contains("Texture \"consumeHiden4\"", Run("show")); // none left
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void ConsumablesOnTheGroundFromTheBarAndTheQuickPanelAndARightClickCancels()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level0");
		foreach (ConsumeTypes t in new[] { ConsumeTypes.Cookies, ConsumeTypes.Mine, ConsumeTypes.SuperChest })
			Consumes.SetCountOf(t, 1);
		Run("click consume8");
		Assert.True(Consumes.isUseState);
		Assert.Contains("unknown key: Mouse9", Run("key Mouse9")); // the start goes on
		Run("mousedown 1", "mouseup 1");
		Assert.False(Consumes.isUseState);
		Assert.Equal(1, Consumes.GetCountOf(ConsumeTypes.Mine));

		Run("click consume8");
		Mouse(7, 6);
		Turn("mousedown", "mouseup");
		Assert.Equal(0, Consumes.GetCountOf(ConsumeTypes.Mine));
		Assert.Equal("MineConsume", Engine.GetTriger(7, 6).name);

		Run("press QuickConsume");
		Assert.Equal(2, Run("show").Split("name=consume7 ").Length - 1); // on the bar and on the quick panel
		Run("click consume7");
		Mouse(3, 6);
		Turn("mousedown", "mouseup", "frames 60");
		Unit cookie = At(3, 6);
		Assert.Equal("ZCookie", cookie.name);
		Assert.Equal(TeamTypes.Player, cookie.team);
		Assert.Contains(cookie, Engine.playerUnits);

		Run("click consume10", "click consume6");
		Assert.Equal(new[] { 0, 1 }, new[] { Consumes.GetCountOf(ConsumeTypes.SuperChest), Consumes.GetCountOf(ConsumeTypes.Shield) });
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void FiredUnitsLeaveSoulsThatHireACopyOfAnEnemyOnAFreeCellOnceTheColumnAdvances()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level0");
		Assert.Contains("Button \"Нанять\" name=infoHire rect=(132,104,126,40) depth=4 disabled", Run("clickon Goblin", "click infoFull", "show"));
		Run("click infoClose");
		Unit dwarf = At(4, 5), archer = At(5, 4);
		Run("clickon Dwarf", "click infoFull", "click Выгнать", "click confirmВыгнать", "frames 30");
		Run("clickon DwarfArcher", "press FireUnit", "click confirmВыгнать", "frames 30");
		Assert.False(dwarf);
		Assert.False(archer);
		Assert.Equal(3, Engine.playerUnits.Count);
		Assert.Equal(2, Engine.activeSouls.Count);
		Assert.Contains("Label \"2\" rect=(960,54,64,64)", Run("show")); // the souls regenerate
		Turn("press Forward");
		Assert.Contains("Toggle [x] \"2\" name=consume1", Run("show"));

		Run("clickon Goblin", "click infoFull", "click Нанять", "click confirmНанять");
		Assert.True(Consumes.isUseState);
		Mouse(9, 12); // beyond the squad's rows
		Assert.Contains("You must select free ceil for creation!", Run("mousedown", "mouseup", "show"));
		Assert.Equal(2, Engine.activeSouls.Count);
		Run("frames 120");

		Run("click consume1", "clickon Goblin");
		Mouse(3, 6);
		Turn("mousedown", "mouseup", "frames 60");
		Unit hired = At(3, 6);
		Assert.Equal("Goblin", hired.name);
		Assert.Equal(TeamTypes.Player, hired.team);
		Assert.Equal(1, hired.level);
		Assert.Equal(4, Engine.playerUnits.Count);
		Assert.Single(Engine.activeSouls);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TheTacticModeOpensWithItsAchievementMovesEachUnitOneCellAndAppliesOrCancels()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level1_1");
		Run("press Tactic");
		Assert.False(Engine.isTacticState);
		Turn("press Forward");
		Turn("press Forward"); // the hero steps on the lesson
		Assert.Contains("name=tacticStart", Run("show"));
		Unit hero = Hero.activeHero;
		Vector3 start = hero.transform.position;
		Run("click tacticStart");
		Assert.True(Engine.isTacticState);
		Run("press Right -1", "frames 20", "press Right -1", "frames 20");
		Assert.Equal(start + Vector3.left, hero.transform.position); // one cell at most
		Run("press Tactic", "frames 5");
		Assert.False(Engine.isTacticState);
		Assert.Equal(start, hero.transform.position);
		Assert.Same(hero, At((int)start.x, (int)start.z));
		Assert.Equal(2, Engine.turnNumber);

		Run("press Tactic", "press Right -1", "frames 20");
		Turn("press Wait");
		Assert.Equal(3, Engine.turnNumber);
		Assert.Same(hero, At((int)start.x - 1, (int)start.z));
		Assert.Empty(PlayerLoop.exceptions);
	}

	static bool Has<T>() where T : Component { return Engine.activeObject && Engine.activeObject.GetComponent<T>(); }

	[Fact]
	public void TheMenuInALevelClosesWindowsFirstPausesAndLeadsToOptionsLoadReportAndExit()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level0");
		Turn("press Forward");
		Run("clickon Goblin", "click infoFull", "press Menu");
		Assert.Null(Unit.ActiveDescrUnit);
		Assert.False(Has<MenuGame>());
		Run("press Menu");
		Assert.True(Has<MenuGame>());
		Assert.Equal(0.01f, Time.timeScale);
		Run("click menuContinue");
		Assert.False(Has<MenuGame>());
		Assert.Equal(1, Time.timeScale);
		Run("press Menu", "click menuOptions");
		Assert.True(Has<MenuOptions>());
		Run("press Menu", "click menuLoading");
		Assert.True(Has<MenuLoad>());
		Run("click loadCancel", "click menuFeedback", "click 500,300", "type Great game");
		string sent = Run("click feedbackОтправить", "show");
		Assert.Contains("OpenURL: mailto:studio.team@mail.example?Subject=" + Global.profile + "%20game%20version%201.012&Body=Level0%20forward_1%20turn_1%20difficult_Normal%0AGreat%20game", sent);
		Assert.Contains("Сообщение отправлено", sent);
		Run("click infoOk", "press Menu", "click menuFeedback");
		Assert.Contains("Ошибка активации!", Run("click feedbackАктивировать", "show"));
		Run("click infoOk", "click feedbackCancel");
		Assert.False(Has<MenuFeedback>());
		Assert.Equal(0, Achievements.current.ContainsKey("Backer") ? Achievements.current["Backer"].progress : 0);

		string save = "save/" + Global.profile + "/save.dat";
		Run("press Menu", "click menuExit");
		Assert.Contains("Do you really want to quit the game?", Run("show"));
		Run("click confirmExit", "frames 60");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.True(File.Exists(save));
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TheGameMenuWithTheHeroAloneOnTheFieldShowsTheFallbackDwarf()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level2_1", () => {
			foreach (Unit u in Object.FindObjectsOfType(typeof(Unit))) if (!(u is Hero)) Object.DestroyImmediate(u.gameObject);
		});
		string menu = Run("press Menu", "show");
		Assert.True(Has<MenuGame>());
		Assert.Contains("Label \"Dwarf4_2blaster2:\"", menu);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TheChapterStartAsksTheDifficultyAndLoadsAgainFromTheLoadWindow()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("NewGamePreloader");
		Run("frames 60");
		Assert.Equal("Level1_1", Application.loadedLevelName);
		string menu = Run("show");
		Assert.Contains("Toggle [x] \"Normal\" name=diffNormal", menu);
		Assert.Contains("Комическое описание сложности Normal", menu);
		Run("click diffEasy");
		Assert.Equal(DifficultTypes.Easy, Global.difficultLevel);
		Assert.Contains("Комическое описание сложности Hard", Run("click diffHard", "show"));
		Run("click diffPlay");
		Assert.False(Has<MenuDifficult>());
		Assert.Equal(DifficultTypes.Hard, Global.difficultLevel);

		Engine engine = Engine.activeObject;
		string levelStart = ClientSQL.GetTranslate("Начало уровня") + " (" + ClientSQL.GetTranslate("ход") + " 0)";
		Assert.Contains(ClientSQL.GetTranslate("Начало Главы") + " (", Run("press Menu", "click menuLoading", "show"));
		Run("click load" + levelStart, "click confirm" + ClientSQL.GetTranslate("Загрузка"), "frames 100");
		Assert.NotSame(engine, Engine.activeObject);
		Assert.Equal("Level1_1", Application.loadedLevelName);
		Assert.True(Has<MenuDifficult>()); // the chapter's start asks again
		Assert.Equal(DifficultTypes.Hard, Global.difficultLevel);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TheInventoryShowsTheItemsInPagesAndEquipsAHelmAndAWeaponThatTheHerosParametersFollow()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level0", () => {
			HeroItems.CreateNewProfileFile(Global.profile, Head.LoadHead("RedBeard")); // a profile with its own head
			HeroItems.ReLoadProgress();
			foreach (UnityEngine.Object o in Resources.LoadAll("Items")) // the profile holds every item but the empty cell
				if (o.name != "EmptyCell") (HeroItems.current[o.name] = Item.LoadItem(o.name)).quality = o.name == "IronHelm" ? 2 : 0;
		});
		Hero hero = Hero.activeHero;
		Assert.Equal(new[] { 30 * 1.2f, 0 }, new[] { hero.damage, hero.defence }); // the wooden sword
		Run("press Inventory", "frames 5");
		Assert.Same(hero, Unit.ActiveDescrUnit);
		Assert.True(GameObject.Find("IronHelm")); // the best first
		Assert.False(GameObject.Find("EmptyCell")); // fifteen items a page: the first is full
		Run("click inventoryNextList", "frames 2");
		Assert.False(GameObject.Find("IronHelm"));
		Assert.True(GameObject.Find("EmptyCell"));
		Run("click inventoryPrevList", "frames 2");

		Run("clickon IronHelm");
		string info = Run("show");
		Assert.Contains("name=inventoryChangeSkin", info);
		Assert.Contains("Button \"Надеть\" name=inventoryUseItem", info);
		Run("click inventoryChangeSkin", "click inventoryChangeSkin", "click inventoryUseItem"); // from its own quality 2 round to 1
		Assert.Equal(1, HeroItems.current["IronHelm"].skin);
		Run("clickon Axe", "click inventoryUseItem");
		Assert.Equal(new[] { 30 * 1.3f, 45 }, new[] { hero.damage, hero.defence });
		Run("click InventoryClose");
		Assert.Null(Unit.ActiveDescrUnit);
		Assert.Same(Head.LoadHead("RedBeard").transform.Find("mesh").renderer.sharedMaterial, hero.objectRender.transform.Find("Head").renderer.sharedMaterial);
		Head.current = Head.LoadHead("_Default");
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void AProfileWhoseItemsFileNamesAnItemTheGameLacksLoadsTheRest()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level0");
		Stream save = File.Create("save/" + Global.profile + "/items.dat"); // an item of another version, then a helm
		Serializer.SerializeString(Global.saveItemVersion.ToString(), save);
		Serializer.SerializeInt(2, save);
		foreach (string item in new[] { "GoldenAxe", "IronHelm" }) { Serializer.SerializeString(item, save); Serializer.SerializeInt(2, save); }
		Serializer.SerializeInt(0, save); // no chests opened, no achievements
		Serializer.SerializeInt(0, save);
		Serializer.SerializeString("RedBeard", save);
		Serializer.SerializeInt(40, save);
		Serializer.SerializeBool(false, save);
		HeroItems.ReLoadProgress();
		Assert.Equal(new[] { "IronHelm" }, HeroItems.current.Keys);
		Assert.Equal(2, HeroItems.current["IronHelm"].quality);
		Assert.Equal(40, Engine.money);
	}

	[Fact]
	public void ANewItemIsTakenFromItsPopupTheMoneyHatPaysForAKillAndAnAchievementGivesItsPrize()
	{
		if (Fresh.Elsewhere(this)) return;
		Start("Level0", () => Scenes.Place("GoblinBombard", 6, 6)); // it stays beside the hero, who strikes before the dwarves
		Hero hero = Hero.activeHero;
		HeroItems.UpdateItem("Сylinder_hat", 1);
		Assert.Contains("Button \"Взять\" name=itemTake", Run("frames 2", "show"));
		Run("click itemTake");
		Assert.Same(hero, Unit.ActiveDescrUnit); // the inventory with the new item on
		Run("click InventoryClose");
		Assert.Equal(30, hero.defence);

		At(6, 6).life = 1;
		Turn("press Wait");
		Assert.InRange(Engine.money, 1, 4); // the hat's coins for the hero's knock-out

		int items = HeroItems.current.Count;
		Engine.money = 100;
		string prize = Run("frames 2", "show");
		Assert.Contains(ClientSQL.GetTranslate("Достижение"), prize);
		Assert.Contains("Scrooge", prize);
		Run("click infoOk");
		Assert.Equal(items + 1, HeroItems.current.Count); // a random item of the first quality
		Assert.Contains("Button \"Взять\" name=itemTake", Run("show"));
		Assert.Empty(PlayerLoop.exceptions);
	}
}
