using System.IO;
using System.Linq;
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

	/// <summary>Runs frames until an active object of that name is in the scene (or a thousand frames have passed).</summary>
	static GameObject WaitFor(string name)
	{
		for (int i = 0; i < 1000 && !GameObject.Find(name); i++) Play.Frames(1);
		return GameObject.Find(name);
	}

	[Fact]
	public void MenuBackgroundTexturesScrollAndTheFlipbookShowsThirtyFramesASecond()
	{
		if (Fresh.Elsewhere(this)) return;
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
		if (Fresh.Elsewhere(this)) return;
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
		if (Fresh.Elsewhere(this)) return;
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
		if (Fresh.Elsewhere(this)) return;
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

	[Fact]
	public void GamepadCursorMovesWhileTheTimeStands()
	{
		if (Fresh.Elsewhere(this)) return;
		Play.Start("Develop", false);
		Play.Frames(5);
		Time.timeScale = 0;
		Assert.Contains("Texture \"curArrow\" rect=(177,668,32,32)", Run("mouse 100 100", "hold JoystickRight 10", "show"));
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TheDevelopersSqlTabKeepsTheTypedQuery()
	{
		if (Fresh.Elsewhere(this)) return;
		Play.Start("Develop", false);
		Assert.Contains("TextField \"SELECT 1\"", Run("frames 5", "click SQL", "type SELECT 1", "frames 2", "show"));
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void InBattleArrowsTrailsAndTheParalysisLiveTheirSecondsOrTurns()
	{
		if (Fresh.Elsewhere(this)) return;
		BattleTests.Start(() => Object.Instantiate(Prefabs.Get("Trigers/Consume9Paralyze"), new Vector3(5, 0, 6), Quaternion.identity));
		BattleTests.Turn("press Forward");
		FireController[] fires = Object.FindObjectsOfType(typeof(FireController)).Cast<FireController>().ToArray();
		Assert.Single(fires, f => f.particleSystem.enableEmission);
		Run("press Forward");
		GameObject arrow = WaitFor("Arrow(Clone)"), trail = GameObject.Find("trail");
		Vector3 shot = arrow.transform.position;
		Assert.Null(trail.transform.parent);
		Assert.True(trail.particleEmitter.emit);
		Play.Frames(20);
		Assert.False(trail.particleEmitter.emit);
		Assert.True(Vector3.Distance(shot, arrow.transform.position) > 1);
		Play.Frames(40);
		Assert.False(arrow);
		Assert.True(trail);
		Play.Frames(60);
		Assert.False(trail);
		BattleTests.Turn("frames 1");
		Run("click consume9", "frames 5", "clickon Goblin", "frames 30");
		DestroyAfterTurns paralysis = Object.FindObjectOfType<DestroyAfterTurns>();
		Assert.Equal("mesh", paralysis.transform.parent.name);
		Assert.DoesNotContain(fires, f => f.particleSystem.enableEmission);
		BattleTests.Turn("press Wait");
		BattleTests.Turn("press Wait");
		Assert.Equal(1, paralysis.turns);
		BattleTests.Turn("press Wait");
		Run("frames 20");
		Assert.False(paralysis);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void InBattleTheStickDragsTheSquadAndTheFiredUnitsSoulFliesToItsFire()
	{
		if (Fresh.Elsewhere(this)) return;
		BattleTests.Start(null);
		Run("mouse 500 300", "press JoystickRight 0.6", "hold JoystickMoveForward 3 -1", "frames 100");
		Assert.Equal(6, Hero.activeHero.z);
		Run("mousedown", "mouseup", "hold JoystickMoveForward 3 -1", "frames 100");
		Assert.Equal(6, Hero.activeHero.z);
		Run("clickon DwarfHealer", "frames 10", "click infoFull", "frames 10", "click infoHire", "frames 5", "click confirmВыгнать");
		GameObject soul = GameObject.Find("EffectSoulMove(Clone)");
		Transform mesh = soul.transform.Find("soul");
		Play.Frames(48);
		Vector3 screen = Camera.main.WorldToScreenPoint(mesh.position);
		Assert.InRange(screen.x, 940, 992);
		Assert.InRange(screen.y, 768 - 140, 768 - 86);
		Assert.InRange(mesh.localScale.x, 0.5f, 0.56f);
		Play.Frames(4);
		Assert.False(soul);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void ACoinWithNoMeshToFlyIsRemovedAtOnce()
	{
		if (Fresh.Elsewhere(this)) return;
		BattleTests.Start(null);
		GameObject coin = new GameObject("MoneyHatEffect");
		coin.AddComponent<CoinToScore>();
		Play.Frames(1);
		Assert.False(coin);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void BattleMusicCrossFadesHitSoundsComeLateAndDampedWhenAlikeAndACriticalFlashes()
	{
		if (Fresh.Elsewhere(this)) return;
		Play.Start("MainMenu", false);
		Play.Frames(300);
		AudioSource music = SoundMaster.activeObj.MusicSource, ambience = SoundMaster.activeObj.AmbienceSource;
		BattleTests.Start(() => { // the wolf slashes the front row, critically
			Unit wolf = BattleTests.Placed(8, 14);
			wolf.transform.position = new Vector3(5, 0, 6);
			wolf.critical = 100;
		});
		Assert.Equal("menuMusic", music.clip.name);
		Assert.True(music.volume < 1);
		Run("press Wait");
		AudioSource[] hits = new AudioSource[0];
		for (int i = 0; i < 100 && hits.Length == 0; i++, Play.Frames(1))
			hits = Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>().Where(a => a.clip != null && a.clip.name == "DwarfHit0").ToArray();
		Assert.Equal(2, hits.Length);
		Assert.DoesNotContain(hits, a => a.isPlaying);
		Play.Frames(10);
		Assert.Equal("tutorialMusic", music.clip.name);
		Assert.Equal(Mathf.Clamp01(SoundMaster.MusicVolume), music.volume);
		Assert.Equal("forestAmbience", ambience.clip.name);
		Assert.True(hits.All(a => a.isPlaying));
		Assert.Equal(hits[0].volume * 0.3f, hits[1].volume, 4);
		GameObject critical = WaitFor("EffectCritical(Clone)"); // its size and turn random
		Play.Frames(1);
		Assert.InRange(critical.transform.localScale.x, 0.7f, 1.3f);
		Assert.NotEqual(0, critical.transform.eulerAngles.y);
		Material flash = critical.transform.Find("flash").renderer.sharedMaterial;
		Play.Frames(15);
		Assert.Equal(new Vector2(1, 0), flash.mainTextureOffset);
		Play.Frames(40);
		Assert.False(critical);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void DevelopmentBuildEditsAUnitsNameBesideItAndTheGameShowsIt()
	{
		if (Fresh.Elsewhere(this)) return;
		BattleTests.Start(null, true);
		string before = ClientSQL.GetTranslate("DwarfArcher");
		string shown = Run("clickon DwarfArcher", "frames 30", "show");
		Assert.Contains("Label \"" + before + "\" rect=(10,10,320,240) depth=6\nButton \"\" rect=(10,10,10,10)", shown);
		string editor = Run("click 15,15", "frames 5", "show");
		Assert.Contains("TextArea \"DwarfArcher\" rect=(112,384,400,300)", editor);
		string saved = Run("type Dwarf bowman", "click 515,375", "frames 5", "show");
		Assert.Contains("Label \"Dwarf bowman\" rect=(10,10,320,240)", saved);
		Assert.DoesNotContain("TextArea", saved);
		Assert.Equal("Dwarf bowman", ClientSQL.GetTranslate("DwarfArcher"));
		ClientSQL.SetTranslate("DwarfArcher", TranslateTypes.Description, before); // the translations are static: the next test sees the file's
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TheStagesAnimationEventsStartTheEldersBowThenTheCheer()
	{
		if (Fresh.Elsewhere(this)) return;
		Play.Start("ComicsHappyEnd", false);
		Play.Frames(260);
		Assert.True(GameObject.Find("Stage/Elder").animation.IsPlaying("aniBow"));
		Assert.Null(GameObject.Find("One_shot_audio_effect"));
		Play.Frames(50);
		Assert.Equal("cheer", GameObject.Find("One_shot_audio_effect").audio.clip.name);
		Assert.Empty(PlayerLoop.exceptions);
	}
}
