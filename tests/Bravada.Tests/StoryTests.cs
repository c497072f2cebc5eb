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

	/// <summary>Every scene begins behind the expiry check (HeroHelper removed before its Start), as a new game.</summary>
	readonly Action<string> behind = name => {
		foreach (HeroHelper h in UnityEngine.Object.FindObjectsOfType(typeof(HeroHelper))) UnityEngine.Object.DestroyImmediate(h);
	};

	public StoryTests()
	{
		Console.SetOut(output);
		PlayerLoop.sceneLoaded += behind;
		Engine.DoNotLoadFromStream();
		Engine.isShowMenuDifficult = false;
	}
	public void Dispose()
	{
		Console.SetOut(console);
		PlayerLoop.sceneLoaded -= behind;
		SoundMaster.activeObj.MusicSource.Stop(); // the music of one test does not fade into the next one's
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
		Assert.Equal("Level1_1", Application.loadedLevelName); // through NewGamePreloader
	}

	[Fact]
	public void ComicsSkipComesAfterASecondAndAHeldKeyPlaysFaster()
	{
		Play.Start("ComicsIntro", false);
		Play.Frames(10);
		Play.Run("click comicsSkip", output);
		Assert.Contains("nothing to click: comicsSkip", output.ToString());
		Play.Run("hold Wait 100", output);
		Assert.Equal(5, Time.timeScale);
		Assert.Contains(Labels(), l => l.StartsWith("Но однажды"));
		Play.Frames(1);
		Assert.Equal(1, Time.timeScale);
		Play.Run("click comicsSkip", output);
		Seconds(0.6f);
		Assert.Equal("Level1_1", Application.loadedLevelName);
	}

	[Fact]
	public void BlenderComicsPinsTextAboveItsObjectsAndAnyKeySkips()
	{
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
		global::Directory.files.Remove(Save("chapter"));
		global::Directory.files.Remove(Save("levelStart"));
		Play.Start("NewGamePreloader", false);
		Play.Frames(2);
		Assert.Equal("Level1_1", Application.loadedLevelName);
		Assert.True(HeroItems.current.ContainsKey("WoodenSword"));
		Assert.True(global::File.Exists(Save("chapter")) && global::File.Exists(Save("levelStart")));
		Play.Frames(60);
		Assert.NotNull(Engine.activeObject.GetComponent<MenuDifficult>());
		Assert.Equal(new[] { "Dwarf", "Dwarf", "DwarfArcher", "DwarfHealer", "Hero" }, Engine.playerUnits.Select(u => u.name).OrderBy(n => n).ToArray());
		Assert.NotEqual(Prefabs.Get("Units/Hero").GetComponent<Unit>().damage, Hero.activeHero.damage); // the sword
	}

	[Fact]
	public void SelectWeaponKeepsTheChosenHeroIntoLevel1_1()
	{
		Play.Start("MenuSelectWeapon", false);
		Play.Frames(5);
		Assert.DoesNotContain("Взять", Run("show"));
		Run("click weaponAxe", "click Взять", "frames 60");
		Assert.Equal("Level1_1", Application.loadedLevelName);
		Assert.Equal("HeroAxe", Hero.activeHero.name);
		Assert.DoesNotContain(Engine.playerUnits, u => u.name == "Hero");
		Assert.Equal(4, Engine.playerUnits.Count); // the squad of MenuSelectWeapon
	}
}
