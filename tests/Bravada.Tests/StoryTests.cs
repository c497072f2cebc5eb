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

	public StoryTests() { Console.SetOut(output); }
	public void Dispose()
	{
		Console.SetOut(console);
		SoundMaster.activeObj.MusicSource.Stop(); // the music of one test does not fade into the next one's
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
		Assert.True(Loaded("NewGamePreloader"));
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
		Assert.True(Loaded("NewGamePreloader"));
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
}
