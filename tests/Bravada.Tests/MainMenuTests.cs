using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The main menu as the start runs it (example/: Play.Start, then typed commands).</summary>
public class MainMenuTests
{
	/// <summary>Runs the commands as the start does and returns what they printed.</summary>
	static string Run(params string[] commands)
	{
		StringWriter output = new StringWriter();
		foreach (string c in commands) Play.Run(c, output);
		return output.ToString();
	}

	[Fact]
	public void MainMenuComesUpInEnglishAndOpensOptions()
	{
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
		Play.Start("MainMenu", false);
		Run("frames 5");
		Assert.Equal("menuMusic", SoundMaster.activeObj.MusicSource.clip.name);
		Assert.True(SoundMaster.activeObj.MusicSource.isPlaying);
		Assert.Same(Defaults.instance.soundSilent, SoundMaster.activeObj.AmbienceSource.clip);
		Assert.NotNull(Object.FindObjectOfType(typeof(FadeOutIn)));
		Run("frames 100");
		Assert.Null(Object.FindObjectOfType(typeof(FadeOutIn)));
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
		Directory.files.Clear();
		Play.Start("MainMenu", false);
		Run("key Space", "click menuProfile", "click New_Profile", "type Alice", "click profileOk");
		Assert.True(File.Exists("save/Alice/items.dat"));
		Assert.Equal("Alice", PlayerPrefs.GetString("profile"));
		Run("click menuProfile", "click profileCreate", "click profileOk");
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
		Assert.Empty(PlayerLoop.exceptions);
	}
}
