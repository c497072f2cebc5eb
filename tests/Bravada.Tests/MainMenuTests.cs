using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The main menu as the start runs it (example/: Play.Start, then typed commands).</summary>
public class MainMenuTests
{
	/// <summary>Battle levels begin behind the expiry check, as the harness does.</summary>
	static MainMenuTests()
	{
		PlayerLoop.sceneLoaded += name => {
			foreach (HeroHelper h in Object.FindObjectsOfType(typeof(HeroHelper))) Object.DestroyImmediate(h);
		};
	}

	/// <summary>Runs the commands as the start does and returns what they and the game printed.</summary>
	static string Run(params string[] commands)
	{
		StringWriter output = new StringWriter();
		TextWriter console = System.Console.Out;
		System.Console.SetOut(output);
		try { foreach (string c in commands) Play.Run(c, output); }
		finally { System.Console.SetOut(console); }
		return output.ToString();
	}

	/// <summary>The level was loaded, or asked for while its scene is not built yet.</summary>
	static bool Loaded(string output, string level)
	{
		return Application.loadedLevelName == level || output.Contains("Level '" + level + "' is not built yet");
	}

	/// <summary>A save file's head as Engine.SaveToLevel writes it: version, level, offset, music, ambience, menu flag, difficulty, turn.</summary>
	static void Save(string name, string version, string level, int turn)
	{
		Stream s = File.Create("save/" + Global.profile + "/" + name + ".dat");
		Serializer.SerializeString(version, s);
		Serializer.SerializeString(level, s);
		Serializer.SerializeVector3(Vector3.zero, s);
		Serializer.SerializeString("music", s);
		Serializer.SerializeString("silent", s);
		Serializer.SerializeBool(false, s);
		Serializer.SerializeInt(0, s);
		Serializer.SerializeInt(turn, s);
	}

	/// <summary>The default config back in the game and in PlayerPrefs, for the tests and runs that come after.</summary>
	static void ResetConfig()
	{
		foreach (System.Collections.DictionaryEntry e in ClientSQL.GetDefaultConfig()) ClientSQL.SetConfigParam((string)e.Key, (string)e.Value);
		ClientSQL.SaveConfigParams();
		Global.isHealthBars = true;
		SoundMaster.MusicVolume = 100;
		SoundMaster.EffectsVolume = 100;
	}

	/// <summary>The main menu with the profile Alice made through the profile window.</summary>
	static void StartWithAlice()
	{
		Directory.files.Clear();
		Play.Start("MainMenu", false);
		Run("key Space", "click menuProfile", "click New_Profile", "type Alice", "click profileOk");
	}

	[Fact]
	public void MainMenuComesUpInEnglishAndOpensOptions()
	{
		if (Fresh.Elsewhere(this)) return;
		Play.Start("MainMenu", false);
		string menu = Run("frames 300", "show");
		Assert.Contains("Button \"Achievements\" name=menuAchieve", menu);
		Assert.Contains("Button \"Play\" name=menuPlay", menu);
		Assert.Contains("Button \"Hello, " + Global.profile + "! Do you want to change the profile?\" name=menuProfile", menu);
		Assert.Contains("Label \"v 1.012 demo\"", menu);
		Assert.Contains("Button \"Buy\" name=preorderButton", menu);
		Assert.Contains("name=menuLangrus", menu);
		Assert.Contains("Toggle [x] \"\" name=menuExit", menu);
		string options = Run("click menuOptions", "show");
		Assert.Contains("Box \"Options\"", options);
		Assert.Contains("Button \"Apply\" name=optionsApply", options);
		Assert.Empty(PlayerLoop.exceptions);
	}

	/// <summary>The controls of the last frame, one a line, as `show` prints them.</summary>
	static string Show() { return Run("show"); }

	[Fact]
	public void ButtonsAppearOneByOneOrAtOnceOnAKeyAndTheMusicStarts()
	{
		if (Fresh.Elsewhere(this)) return;
		Play.Start("MainMenu", false);
		Run("frames 5");
		Assert.NotNull(Object.FindObjectOfType(typeof(FadeOutIn)));
		Run("frames 100");
		Assert.Null(Object.FindObjectOfType(typeof(FadeOutIn)));
		Assert.Equal("menuMusic", SoundMaster.activeObj.MusicSource.clip.name);
		Assert.True(SoundMaster.activeObj.MusicSource.isPlaying);
		Assert.Same(Defaults.instance.soundSilent, SoundMaster.activeObj.AmbienceSource.clip);
		Assert.Contains("name=menuAchieve", Show());
		Assert.DoesNotContain("name=menuPlay", Show());
		Run("frames 20");
		Assert.Contains("name=menuOptions", Show());
		Assert.DoesNotContain("name=menuProfile", Show());
		Play.Start("MainMenu", false);
		Run("frames 5", "key Space");
		Assert.Contains("name=menuLangeng", Show());
	}

	[Fact]
	public void ProfilesAreCreatedRefusedSelectedAndDeleted()
	{
		if (Fresh.Elsewhere(this)) return;
		Directory.files.Clear();
		Play.Start("MainMenu", false);
		Run("key Space", "click menuProfile", "click New_Profile", "type Alice", "click profileOk");
		Assert.True(File.Exists("save/Alice/items.dat"));
		Assert.Equal("Alice", PlayerPrefs.GetString("profile"));
		Run("click menuProfile", "click profileCreate", "click New_Profile", "type Alice", "click profileOk");
		Assert.Contains("Label \"This profile already exists\"", Show());
		Run("click infoOk", "click 400,400", "type ", "click profileOk");
		Assert.Contains("Label \"This profile already exists\"", Show());
		Assert.False(File.Exists("save//items.dat"));
		Run("click infoOk", "click 400,400", "type Bob", "click profileOk", "click menuProfile", "click Alice", "click profileDelete");
		Assert.Contains("Label \"Delete the profile Alice?\"", Show());
		Run("click confirmDelete", "frames 2");
		string list = Show();
		Assert.DoesNotContain("\"Alice\"", list);
		Assert.Contains("Toggle [ ] \"Bob\" name=profile0", list);
		Assert.False(Directory.Exists("save/Alice"));
		Run("click Bob", "click profileSelect");
		Assert.Contains("Hello, Bob!", Show());
		Run("click menuProfile", "click profileCreate", "click profileOk"); // the given name kept: the press on Ok is not in its field
		Assert.True(File.Exists("save/New_Profile/items.dat"));
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void AProfileNamedSaveListsItselfAndNoneOfItsFiles()
	{
		if (Fresh.Elsewhere(this)) return;
		Directory.files.Clear();
		Play.Start("MainMenu", false);
		Run("key Space", "click menuProfile", "click New_Profile", "type save", "click profileOk", "click menuProfile");
		string list = Show();
		Assert.Contains("Toggle [x] \"save\" name=profile0", list);
		Assert.DoesNotContain("name=profile1", list); // its items.dat is no profile
	}

	[Fact]
	public void PlayWithoutAProfileMakesOneThenLoadsTheTutorial()
	{
		if (Fresh.Elsewhere(this)) return;
		Directory.files.Clear();
		Play.Start("MainMenu", false);
		Run("key Space", "click menuPlay");
		Assert.Contains("Box \"New profile\"", Show());
		string output = Run("click New_Profile", "type Alice", "click profileOk", "frames 40");
		Assert.True(Directory.Exists("save/Alice"));
		Assert.Equal(DifficultTypes.Easy, Global.difficultLevel);
		Assert.True(Loaded(output, "Level0"));
	}

	[Fact]
	public void LoadWindowListsTheSavesByTurnAndLoadsTheChosenOne()
	{
		if (Fresh.Elsewhere(this)) return;
		Directory.files.Clear();
		Play.Start("MainMenu", false);
		Run("key Space", "click menuProfile", "click New_Profile", "type Dain", "click profileOk"); // a name of four letters
		Save("save", "1.005", "Level1_1", 7);
		Save("check", "1.005", "Level1_1", 5);
		Save("levelStart", "1.005", "Level1_1", 3);
		Save("chapter", "1.005", "Level1_1", 1);
		Run("click menuPlay");
		string list = Show();
		int cont = list.IndexOf("\"Continue (turn 7)\""), check = list.IndexOf("\"Checkpoint (turn 5)\""),
			start = list.IndexOf("\"Level start (turn 3)\""), chapter = list.IndexOf("\"Chapter start (turn 1)\"");
		Assert.True(cont >= 0 && cont < check && check < start && start < chapter, list);
		Assert.Empty(PlayerLoop.exceptions);
		Run("click Chapter start (turn 1)");
		Assert.Contains("Label \"Do you really want to load Chapter start (turn 1)?\"", Show());
		Assert.True(Loaded(Run("click confirmLoading", "frames 40"), "Level1_1"));
	}

	[Fact]
	public void ASaveThatCannotLoadSaysSo()
	{
		if (Fresh.Elsewhere(this)) return;
		StartWithAlice();
		Save("save", "0.5", "Level1_1", 7);
		Run("click menuPlay", "click loadSave");
		Assert.Contains("Label \"Can't load from save/Alice/save.dat\"", Show());
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void NewGameOverAChapterAsksTwiceThenTheTutorialOrTheIntro()
	{
		if (Fresh.Elsewhere(this)) return;
		StartWithAlice();
		Save("chapter", "1.005", "Level1_1", 1);
		Run("click menuPlay", "click New game");
		Assert.Contains("Label \"A new game loses the current progress!\"", Show());
		Run("click confirmNew");
		Assert.Contains("Label \"Do you want to play the tutorial?\"", Show());
		Assert.True(Loaded(Run("click confirmCancel", "frames 5"), "ComicsIntro"));
		Engine.isShowMenuDifficult = false; // the intro asks the next battle for the difficulty menu: not the next test's
	}

	[Fact]
	public void OptionsPreviewTheVolumesApplyWritesTheConfigAndBackRestores()
	{
		if (Fresh.Elsewhere(this)) return;
		Play.Start("MainMenu", false);
		int quality = Global.qualityLevel;
		try
		{
			Run("key Space", "click menuOptions", "click 447,220", "click 382,348", "frames 30");
			Assert.Equal(0.2f, SoundMaster.MusicVolume, 3);
			Assert.Equal(0f, SoundMaster.EffectsVolume);
			Assert.NotNull(GameObject.Find("One_shot_audio_effect"));
			Run("click optionsBack");
			Assert.Equal(float.Parse(ClientSQL.GetConfigParam("musicVolume")), SoundMaster.MusicVolume);
			Assert.Contains("name=menuPlay", Show());
			Run("click menuOptions", "click 447,220", "click optionsGrid", "click optionsHealth", "click optionsGraphics1", "click optionsApply");
			Assert.Equal("0.2", PlayerPrefs.GetString("musicVolume"));
			Assert.Equal("False", PlayerPrefs.GetString("showGrid"));
			Assert.Equal("False", PlayerPrefs.GetString("health_bars"));
			Assert.Equal("1", PlayerPrefs.GetString("graphics"));
			Assert.False(Global.isShowGrid || Global.isHealthBars);
			Assert.Equal(1, Global.qualityLevel);
			Assert.Empty(PlayerLoop.exceptions);
		}
		finally { ResetConfig(); Global.qualityLevel = quality; }
	}

	[Fact]
	public void AResolutionIsKeptOnOkAndGoesBackOnCancelOrTimeOut()
	{
		if (Fresh.Elsewhere(this)) return;
		Play.Start("MainMenu", false);
		Run("key Space", "click menuOptions", "click optionsScreen");
		string list = Show();
		Assert.Contains("Toggle [x] \"1024x768:60\" name=resolutions0", list);
		Assert.DoesNotContain("800x600", list);
		Assert.DoesNotContain("1280x720", list);
		Run("click resWindowed");
		Assert.True(Screen.fullScreen);
		Run("click confirmCancel");
		Assert.False(Screen.fullScreen);
		Run("click 1280x1024:60");
		Assert.Contains("Time left 10 sec.", Show());
		Run("click confirmOk", "frames 600");
		Assert.Equal(1280, Screen.width);
		Run("click 1920x1080:60", "frames 400");
		Assert.Equal(1920, Screen.width);
		Run("frames 200");
		Assert.Equal(1280, Screen.width);
		Run("click 1920x1080:60", "click confirmCancel", "click 1280x1024:60", "click confirmCancel"); // the mark back on the resolution restored
		Assert.Equal(1280, Screen.width);
	}

	[Fact]
	public void AchievementsShowInTheirColumnsAndOpenTheirPopup()
	{
		if (Fresh.Elsewhere(this)) return;
		StartWithAlice();
		Run("click menuAchieve");
		Assert.Contains("Label \"You have no achievements yet!\"", Show());
		Run("key Space");
		Assert.DoesNotContain("infoOk", Show());
		foreach (string name in new[] { "Explorer", "Knockouts", "Combo", "Undertaker" })
		{
			Achieve a = Achieve.LoadAchieve(name);
			a.progress = 600;
			Achievements.current[name] = a;
		}
		HeroItems.SaveProgress();
		Run("click menuProfile", "click profileSelect", "click menuAchieve");
		string shown = Show();
		Assert.DoesNotContain("infoOk", shown);
		Assert.Contains("Button \"600\" name=achieveExplorer rect=(104,440,64,64)", shown);
		Assert.Contains("Button \"600\" name=achieveCombo rect=(20,440,64,64)", shown);
		Run("click achieveExplorer");
		Assert.Contains("Box \"Explorer\"", Show());
		Assert.Contains("Label \"Achievement:\\nProgress total - 600\"", Show());
		Run("click infoOk");
		Assert.Contains("name=menuPlay", Show());
		Assert.DoesNotContain("menuPlay rect=(382,640,260,40) depth=4 disabled", Show());
		Assert.Empty(PlayerLoop.exceptions);
		Play.Start("Level0", false);
		Run("frames 5");
		Achieve explorer = Achieve.LoadAchieve("Explorer");
		explorer.progress = 600;
		MenuAchieve.Create(explorer, Global.NoAction);
		Assert.NotNull(Engine.activeObject.GetComponent<MenuAchieve>());
	}

	[Fact]
	public void ALanguageFlagAsksInItsLanguageThenSavesItAndQuits()
	{
		if (Fresh.Elsewhere(this)) return;
		Play.Start("MainMenu", false);
		try
		{
			Run("key Space", "click menuLangrus");
			string confirm = Show();
			Assert.Contains("Label \"Нужно перезагрузить приложение для применения настроек языка!\"", confirm);
			Assert.Contains("Button \"Отмена\" name=confirmОтмена", confirm);
			Run("click confirmOk");
			Assert.True(PlayerLoop.quit);
			Assert.Equal(Languages.rus, Global.lang);
			Assert.Equal("rus", PlayerPrefs.GetString("language"));
		}
		finally { Global.lang = Languages.eng; ResetConfig(); }
	}

	[Fact]
	public void ExitAsksByItsToggleOrTheMenuKeyAndTheDialogKeysAnswer()
	{
		if (Fresh.Elsewhere(this)) return;
		Play.Start("MainMenu", false);
		Run("key Space", "click menuExit");
		Assert.Contains("Label \"Do you really want to quit the game?\"", Show());
		Run("click confirmCancel");
		Assert.DoesNotContain("confirmExit", Show());
		Run("press Menu");
		Assert.Contains("name=confirmExit", Show());
		Run("press Menu");
		Assert.DoesNotContain("confirmExit", Show());
		Run("press Menu", "press JoystickStart");
		Assert.True(PlayerLoop.quit);
		Play.Start("MainMenu", false);
		Run("key Space", "click menuExit", "click confirmExit");
		Assert.True(PlayerLoop.quit);
	}

	[Fact]
	public void TheStudioLogoFadesToTheCreditsWhosePagesGoOnToPreorder()
	{
		if (Fresh.Elsewhere(this)) return;
		Play.Start("MainMenu", false);
		Run("key Space", "click menuCredits", "frames 40");
		Assert.Equal("Credits", Application.loadedLevelName);
		Run("frames 60");
		Assert.Contains("Label \"Bravada\"", Show());
		Run("click 500,500");
		Assert.Contains("Label \"Thanks for playing!\"", Show());
		Run("frames 400");
		Assert.Contains("Label \"Bravada\"", Show());
		Assert.Contains("OpenURL: http://studio.example/index_eng.html", Run("click creditsSite"));
		Run("click creditsNext", "frames 40");
		Assert.Equal("Preorder", Application.loadedLevelName);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void PreorderOpensItsAddressesAndMenuGoesBackToTheDemoMainMenu()
	{
		if (Fresh.Elsewhere(this)) return;
		Play.Start("Preorder", false);
		Run("frames 100");
		string opened = Run("click preorderButton", "click preorderLogo", "click creditsYoutube", "click creditsGreenlight");
		Assert.Contains("OpenURL: http://studio.example/game/play_eng.php", opened);
		Assert.Contains("OpenURL: http://studio.example/game/index_eng.html", opened);
		Assert.Contains("OpenURL: http://youtube.example/user/studioVideo", opened);
		Assert.Contains("OpenURL: http://steamcommunity.example/sharedfiles/filedetails/?id=0", opened);
		Run("press Menu", "frames 40", "key Space");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.True(Global.isDemo);
		Assert.Contains("Label \"v 1.012 demo\"", Show());
		Assert.Contains("OpenURL: http://studio.example/game/play_eng.php", Run("click preorderButton"));
		Assert.Contains("OpenURL: http://steamcommunity.com/sharedfiles/filedetails/?id=132480936", Run("click menuGreenLight"));
	}
}
