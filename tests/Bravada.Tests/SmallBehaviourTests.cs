using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The small behaviours, sound and the gamepad on the objects of the start's scenes, after frames.</summary>
public class SmallBehaviourTests
{
	static string Run(params string[] commands)
	{
		StringWriter output = new StringWriter();
		foreach (string c in commands) Play.Run(c, output);
		return output.ToString();
	}

	[Fact]
	public void MenuBackgroundTexturesScrollAndTheFlipbookShowsThirtyFramesASecond()
	{
		Play.Start("MainMenu", false);
		Play.Frames(50);
		Material clouds = GameObject.Find("mmClouds").renderer.sharedMaterial;
		Assert.Equal(0.02f, clouds.mainTextureOffset.x, 3);
		Material torch = GameObject.Find("mmTorch").renderer.sharedMaterial;
		Assert.Equal(new Vector2(0.25f, 0.25f), torch.mainTextureScale);
		int shown = 0;
		Vector2 last = torch.mainTextureOffset;
		for (int i = 0; i < 100; i++)
		{
			Play.Frames(1);
			if (torch.mainTextureOffset != last) shown++;
			last = torch.mainTextureOffset;
		}
		Assert.InRange(shown, 59, 61);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void BackgroundAnimationsAndTheDevelopersModelMove()
	{
		Play.Start("MainMenu", false);
		Play.Frames(50);
		Animation background = GameObject.Find("mmBackground").animation;
		Assert.False(background.isPlaying);
		AnimationState banner = GameObject.Find("mmBanner").animation["aniBanner"];
		Assert.Equal(0.7f, banner.speed);
		Assert.Equal(0.5f + 50 * 0.02f * 0.7f, banner.time, 3);
		Assert.InRange(GameObject.Find("mmTorch").animation["aniTorch"].speed, 0.5f, 1.5f);
		Play.Frames(60);
		Assert.True(background.IsPlaying("mmStart"));
		Play.Frames(100);
		Assert.True(background.IsPlaying("mmLoop"));

		Play.Start("Develop", false);
		Play.Frames(1);
		Rotator model = Object.FindObjectOfType<Rotator>();
		Assert.Equal(Camera.main.transform, model.transform.parent);
		Quaternion start = model.transform.rotation;
		Play.Frames(50);
		Assert.Equal(60, Quaternion.Angle(start, model.transform.rotation), 0);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void MenuPlaysItsMusicAmbienceAndButtonSounds()
	{
		Play.Start("MainMenu", false);
		Play.Frames(300);
		SoundMaster sound = SoundMaster.activeObj;
		Assert.Equal("menuMusic", sound.MusicSource.clip.name);
		Assert.True(sound.MusicSource.isPlaying && sound.MusicSource.loop);
		Assert.True(sound.AmbienceSource.isPlaying);
		GameObject ambience = GameObject.Find("AmbienceSound");
		Assert.Equal("AudioAmbience", ambience.tag);
		Assert.Equal(Mathf.Clamp01(SoundMaster.AmbienceVolume), ambience.audio.volume);
		Assert.True(ambience.audio.isPlaying);
		Assert.False(sound.UISource.isPlaying);
		Run("click menuOptions");
		Assert.Equal("buttonPress", sound.UISource.clip.name);
		Assert.True(sound.UISource.isPlaying);
		Assert.Equal(Mathf.Clamp01(SoundMaster.EffectsVolume * 0.7f), sound.UISource.volume);
		Play.Frames(60);
		Assert.False(sound.UISource.isPlaying);
		Assert.Equal(SoundMaster.MusicVolume, sound.MusicSource.volume);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void GamepadCursorPressesMenuButtonsSlidersAndGridUntilTheMouseClicks()
	{
		Play.Start("MainMenu", false);
		Screen.SetResolution(800, 600, false);
		Play.Frames(300);
		Assert.Equal(1024, Screen.width);
		Assert.Equal(768, Screen.height);
		string options = Run("mouse 780 108", "press JoystickRight 0.6", "press JoystickA", "frames 5", "show");
		Assert.True(Screen.lockCursor);
		Assert.Contains("name=optionsApply", options);
		Assert.Contains("rect=(789,660,32,32) depth=-2147483648", options);
		string slider = Run("hold JoystickRight 46 -1", "hold JoystickUp 59 -1", "press JoystickA", "frames 3", "show");
		Assert.Contains("Slider \"0.175\" name=optionsMusic", slider);
		string grid = Run("hold JoystickUp 33 1", "press JoystickA", "frames 3", "show");
		Assert.Contains("Toggle [x] \"Fast\" name=optionsGraphics1", grid);
		Assert.Contains("Toggle [ ] \"Good\" name=optionsGraphics3", grid);
		string mouse = Run("mousedown", "mouseup", "show");
		Assert.False(Screen.lockCursor);
		Assert.DoesNotContain("curArrow", mouse);
		Assert.DoesNotContain("name=optionsMusic", mouse);
		Assert.Empty(PlayerLoop.exceptions);
	}
}
