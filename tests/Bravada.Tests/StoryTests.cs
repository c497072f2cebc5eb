// Story and presentation: the comics, the new-game flow and the screen effects, through the start's loop.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StoryTests : IDisposable
{
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;

	readonly System.Collections.Generic.List<string> loaded = new System.Collections.Generic.List<string>();

	/// <summary>Every scene begins behind the expiry check (HeroHelper removed before its Start); the levels are noted.</summary>
	void Behind(string name)
	{
		foreach (HeroHelper h in UnityEngine.Object.FindObjectsOfType(typeof(HeroHelper))) UnityEngine.Object.DestroyImmediate(h);
		loaded.Add(name);
	}

	public StoryTests()
	{
		Console.SetOut(output);
		PlayerLoop.sceneLoaded += Behind;
		Engine.DoNotLoadFromStream();
		Engine.isShowMenuDifficult = false;
	}
	public void Dispose()
	{
		Console.SetOut(console);
		PlayerLoop.sceneLoaded -= Behind;
	}

	string Run(params string[] commands)
	{
		StringWriter o = new StringWriter();
		foreach (string c in commands) Play.Run(c, o);
		output.Write(o);
		return o.ToString();
	}
	static string Save(string name) { return MenuLoad.savePath + Global.profile + "/" + name + ".dat"; }
	static int Children(Transform t, string name) { return t.Cast<Transform>().Count(c => c.name == name); }
	/// <summary>The command, then frames until the turn it starts has ended.</summary>
	void Turn(string command)
	{
		Run(command);
		for (int i = 0; i < 1000 && !Engine.IsControllIsFree(); i++) Play.Frames(1);
	}
	static string Film() { return GUI.controls.First(c => c.kind == "Button" && c.rect.width == 750).text; } // the film's text
	static Unit Squad(string name) { return Engine.playerUnits.First(u => u.name == name); }

	/// <summary>A new game as the player starts it after the comics: NewGamePreloader, then Level1_1 from the chapter
	/// start, Normal taken in the difficulty menu.</summary>
	void NewGame()
	{
		Play.Start("NewGamePreloader", false);
		Run("frames 60", "click diffPlay", "frames 60");
		UnityEngine.Random.seed = 7;
	}

	static string[] Labels() { return GUI.controls.Where(c => c.kind == "Label").Select(c => c.text).ToArray(); }
	static void Seconds(float seconds) { Play.Frames(Mathf.CeilToInt(seconds / Time.step)); }

	/// <summary>The level was loaded, or asked for while its scene is not built yet.</summary>
	bool Loaded(string level)
	{
		return Application.loadedLevelName == level || output.ToString().Contains("Level '" + level + "' is not built yet");
	}

	[Fact]
	public void IntroComicsTypesItsSlidesThenFadesToTheNewGame()
	{
		if (Fresh.Elsewhere(this)) return;
		Play.Start("ComicsIntro", false);
		Seconds(1);
		string first = "Давным-давно в далёких горах жили гномы.";
		string shown = Assert.Single(Labels());
		Assert.True(shown.Length > 0 && shown.Length < first.Length && first.StartsWith(shown), shown);
		Seconds(3);
		Assert.Equal(new[] { first }, Labels());
		Seconds(3);
		// the goblins' slide with its sub-slide, each on its own panel under the camera
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType(typeof(Slide)).Length);
		Assert.Contains(Labels(), l => l.StartsWith("Золото"));
		Seconds(11.5f);
		Assert.Equal(ClientSQL.GetTranslate("Загрузка"), Assert.Single(Labels()));
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(FadeOutIn)));
		Seconds(0.6f);
		Assert.Equal(new[] { "ComicsIntro", "NewGamePreloader", "Level1_1" }, loaded);
		Assert.Empty(PlayerLoop.exceptions); // the hero's slide played its voices (Slide.PlayVoices) without a throw
	}

	[Fact]
	public void ComicsSkipComesAfterASecondAndAHeldKeyPlaysFaster()
	{
		if (Fresh.Elsewhere(this)) return;
		Play.Start("ComicsIntro", false);
		Play.Frames(10);
		Play.Run("click comicsSkip", output);
		Assert.Contains("nothing to click: comicsSkip", output.ToString());
		Play.Run("hold Wait 100", output);
		Assert.Equal(5, Time.timeScale);
		Assert.Contains(Labels(), l => l.StartsWith("Но ")); // the goblins' slide (at 6 s) after 2 s
		Play.Frames(1);
		Assert.Equal(1, Time.timeScale);
		Play.Run("click comicsSkip", output);
		Seconds(0.6f);
		Assert.Equal(new[] { "ComicsIntro", "NewGamePreloader", "Level1_1" }, loaded);

		// a comics between levels goes on from the level-start save (here the one the new game just made)
		Play.Start("ComicsIntro", false);
		((Comics)UnityEngine.Object.FindObjectOfType(typeof(Comics))).isLoadFromLevelStart = true;
		Seconds(1.1f);
		Play.Run("click comicsSkip", output);
		Seconds(1.1f); // the comics' fade, then the load's
		Assert.Equal(new[] { "ComicsIntro", "Level1_1" }, loaded.Skip(3));
	}

	[Fact]
	public void BlenderComicsPinsTextAboveItsObjectsAndAnyKeySkips()
	{
		if (Fresh.Elsewhere(this)) return;
		Play.Start("ComicsHappyEnd", false);
		Seconds(0.8f);
		Assert.Empty(Labels());
		Seconds(1.4f);
		GUIControl label = Assert.Single(GUI.controls);
		Assert.Equal("Золото снова дома!", label.text);
		Vector3 hero = Camera.main.WorldToScreenPoint(GameObject.Find("Hero").transform.position);
		Assert.InRange(hero.x, label.rect.x, label.rect.xMax);
		Play.Run("key Space", output);
		Assert.True(Loaded("Credits"));
	}

	[Fact]
	public void NewGamePreloaderGrantsTheSwordAndStartsTheChapterWithTheDifficultyMenu()
	{
		if (Fresh.Elsewhere(this)) return;
		global::Directory.files.Remove(Save("chapter"));
		global::Directory.files.Remove(Save("levelStart"));
		Play.Start("NewGamePreloader", false);
		Play.Frames(3);
		Assert.Equal("Level1_1", Application.loadedLevelName);
		Assert.Contains(ClientSQL.GetTranslate("Level1_1"), Labels()); // the level's name in big letters, for two seconds
		Assert.True(HeroItems.current.ContainsKey("WoodenSword"));
		Assert.True(global::File.Exists(Save("chapter")) && global::File.Exists(Save("levelStart")));
		Seconds(2.1f);
		Assert.DoesNotContain(ClientSQL.GetTranslate("Level1_1"), Labels());
		Assert.NotNull(Engine.activeObject.GetComponent<MenuDifficult>());
		Assert.Equal(new[] { "Dwarf", "Dwarf", "DwarfArcher", "DwarfHealer", "Hero" }, Engine.playerUnits.Select(u => u.name).OrderBy(n => n).ToArray());
		Assert.NotEqual(Prefabs.Get("Units/Hero").GetComponent<Unit>().damage, Hero.activeHero.damage); // the sword
	}

	[Fact]
	public void SelectWeaponKeepsTheChosenHeroIntoLevel1_1()
	{
		if (Fresh.Elsewhere(this)) return;
		Play.Start("MenuSelectWeapon", false);
		Play.Frames(5);
		Assert.DoesNotContain("Взять", Run("show"));
		Run("click weaponAxe", "click Взять", "frames 60");
		Assert.Equal("Level1_1", Application.loadedLevelName);
		Assert.Equal("HeroAxe", Hero.activeHero.name);
		Assert.DoesNotContain(Engine.playerUnits, u => u.name == "Hero");
		Assert.Equal(4, Engine.playerUnits.Count); // the squad of MenuSelectWeapon
	}

	[Fact]
	public void TheBatBringsFilmMessagesInTurnAndFliesInWithItsOwn()
	{
		if (Fresh.Elsewhere(this)) return;
		NewGame();
		Transform cam = Camera.main.transform;
		int panels = Children(cam, "GUI3DPanel(Clone)"); // the fade's, which stays
		Run("press Forward", "frames 20"); // the squad reaches row 6: the goblin's taunt, then the hero's answer
		Helper bat = Helper.activeHelper;
		Assert.True(bat.isHelperShowing);
		Assert.False(Engine.isShowGUI);
		Assert.Equal(panels + 3, Children(cam, "GUI3DPanel(Clone)")); // the film's strips and the back of the speaker's picture
		Assert.Equal(1, Children(cam, "tempFromHelperCS")); // the speaker's 3D picture, turned to the film
		string taunt = "Гномы? Ха! Наше золото вы не получите!";
		Assert.True(Film().Length < taunt.Length && taunt.StartsWith(Film()), Film());
		Assert.Contains(UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)), a => ((AudioSource)a).clip != null && ((AudioSource)a).clip.name.StartsWith("enemy1_"));
		Run("key Return");
		Assert.Equal(taunt, Film());
		Run("key Return", "frames 5"); // the next message in the queue
		string answer = "Это мы ещё посмотрим!";
		Assert.True(Film().Length > 0 && Film().Length < answer.Length && answer.StartsWith(Film()), Film());
		Run("press Wait");
		Assert.Equal(answer, Film());
		Run("click " + ClientSQL.GetTranslate("Продолжить"));
		Assert.False(bat.isHelperShowing); // the queue is empty
		Assert.Equal(panels, Children(cam, "GUI3DPanel(Clone)"));
		Seconds(0.4f);
		Assert.True(Engine.IsControllIsFree() && Engine.isShowGUI);

		// a squad unit falls with the hourglass (picked up on row 6) in stock: the bat flies in with its own advice
		foreach (Unit u in Engine.playerUnits) if (u.name != "Hero") u.life = 1;
		for (int i = 0; i < 5 && !bat.isHelperShowing; i++)
		{
			Run("press Wait");
			for (int f = 0; f < 100 && !bat.isHelperShowing; f++) Play.Frames(1);
		}
		Assert.True(bat.isHelperShowing);
		Assert.True(bat.animation.IsPlaying("AniBatArrive") || bat.animation.IsPlaying("AniBatWaiting"));
		Assert.Equal(1, Children(cam, "Consume2(Clone)"));
		Run("key Return", "key Return");
		Assert.False(bat.isHelperShowing);
		Assert.True(bat.animation.IsPlaying("AniBatDepart"));
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void AHintSpeaksInABubbleAboveTheHeroForItsTime()
	{
		if (Fresh.Elsewhere(this)) return;
		NewGame();
		Run("press Forward", "frames 20");
		for (int i = 0; i < 6 && Helper.activeHelper.isHelperShowing; i++) Run("key Return"); // the films of row 6
		Run("frames 20", "press Forward", "frames 40");
		GUIControl bubble = GUI.controls.Single(c => c.text == "Вперёд, за золотом!");
		Toking toking = UnityEngine.Object.FindObjectsOfType(typeof(Toking)).Cast<Toking>().Single(t => t.text == bubble.text);
		Assert.Same(Hero.activeHero.transform, toking.transform.root);
		Vector3 hero = Camera.main.WorldToScreenPoint(Hero.activeHero.transform.position);
		Assert.InRange(hero.x, bubble.rect.x, bubble.rect.xMax);
		Assert.True(bubble.rect.yMax < Screen.height - hero.y); // above the hero
		Seconds(3); // the hint's ShowHintTime
		Assert.True(toking == null);
	}

	[Fact]
	public void TheRainMovieTheFogAndTheCameraLastAcrossTurnsSavesAndLevels()
	{
		if (Fresh.Elsewhere(this)) return;
		NewGame();
		Transform cam = Camera.main.transform;
		Assert.Equal(1, Children(cam, "HelperMesh(Clone)")); // CameraController's helper picture
		Run("mouse 0 0", "frames 50");
		Quaternion look = cam.localRotation;
		Run("mouse 1000 700", "frames 50");
		Assert.True(Quaternion.Angle(look, cam.localRotation) > 0.1f); // the camera follows the mouse

		Run("press Forward", "frames 20");
		for (int i = 0; i < 6 && Helper.activeHelper.isHelperShowing; i++) Run("key Return");
		Turn("frames 20");
		Turn("press Forward");
		Turn("press Forward"); // row 8: the clouds turn to rain
		Assert.Equal(1, Children(MovieControll.instance.transform, "Rain(Clone)"));
		Assert.Equal(0, Children(MovieControll.instance.transform, "Clouds(Clone)"));

		// the fog, as a level's script starts it (nothing in the code sends EffectMassage), then the turns' saves
		EffectManager.instance.EffectMassage("Fog", "Create", 0, 0);
		EffectManager.instance.EffectMassage("Fog", "Emmision", 40, 0);
		Vector3 rest = cam.localPosition;
		float shake = 0;
		for (int turn = 0; turn < 6 && shake == 0; turn++)
		{
			Run("press Wait");
			for (int f = 0; f < 150; f++) { Play.Frames(1); shake = Mathf.Max(shake, (cam.localPosition - rest).magnitude); }
		}
		Assert.True(shake > 0.05f); // the mortar's bombs shake the camera, then it comes back
		Assert.True((cam.localPosition - rest).magnitude < 0.05f);

		Engine.SaveCurrent(); // what the game menu's exit does, then the load window's Continue
		Assert.True(Engine.LoadLast());
		Play.Frames(2);
		Assert.False(((FadeOutIn)UnityEngine.Object.FindObjectOfType(typeof(FadeOutIn))).isPlayOut); // the screen goes dark
		Seconds(0.6f);
		Assert.True(((FadeOutIn)UnityEngine.Object.FindObjectOfType(typeof(FadeOutIn))).isPlayOut); // and lights up in the loaded level
		Seconds(0.6f);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(FadeOutIn)));
		Assert.Equal(40, EffectManager.instance.effects["Fog"].particleSystem.emissionRate);
		Assert.Equal(1, Children(MovieControll.instance.transform, "Rain(Clone)")); // the movie stays
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TutorialTextsShowUpToTheirRowAndDamageLabelsRiseAndGo()
	{
		if (Fresh.Elsewhere(this)) return;
		Play.Start("Level0", false);
		Play.Frames(5);
		GUI3DText[] texts = UnityEngine.Object.FindObjectsOfType(typeof(GUI3DText)).Cast<GUI3DText>().OrderBy(t => t.transform.position.z).ToArray();
		Assert.Equal(2, GUI3DText.allTexts.Count);
		Assert.True(texts[0].renderer.enabled); // row 7 is within GUI3DText.currentShow
		Assert.False(texts[1].renderer.enabled); // the camp's row 20 is not
		Run("press Forward");
		GUIControl label = null;
		for (int f = 0; f < 200 && label == null; f++)
		{
			Play.Frames(1);
			GUIDamageLabel damage = (GUIDamageLabel)UnityEngine.Object.FindObjectOfType(typeof(GUIDamageLabel));
			if (damage) label = GUI.controls.FirstOrDefault(c => c.kind == "Label" && c.text == damage.text);
		}
		Assert.NotNull(label); // a damage number over a unit
		Play.Frames(10);
		GUIControl later = GUI.controls.First(c => c.text == label.text && c.rect.x == label.rect.x);
		Assert.True(later.rect.y < label.rect.y); // it rises
		Seconds(1.2f);
		Assert.DoesNotContain(GUI.controls, c => c.text == label.text && c.rect.x == label.rect.x);
	}
}
