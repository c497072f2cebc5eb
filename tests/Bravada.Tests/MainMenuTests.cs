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
}
