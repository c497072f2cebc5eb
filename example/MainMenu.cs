// The scene MainMenu: the main menu's objects and their inspector values.
using UnityEngine;

public static partial class Scenes
{
	public static void MainMenu()
	{
		MainCamera(new Vector3(0, 1, -10), Vector3.zero).AddComponent<GUI3D>();
		Global();
		new GameObject("Joystick").AddComponent<Joystick>();
		GameObject menuObj = new GameObject("Menu");
		Menu menu = menuObj.AddComponent<Menu>();
		menu.menuMusic = Prefabs.Sound("menuMusic");
		menu.calvilioLogo = Prefabs.Tex("calvilioLogo");
		menu.calvilioLogoActive = Prefabs.Tex("calvilioLogoActive");
		menu.heroMesh = Prefabs.Get("Prefabs/HeroMesh");
		menu.showMeshes = new[] { Prefabs.Get("Units/Dwarf"), Prefabs.Get("Units/Goblin") };
		menu.showAfter = 2;
		menuObj.AddComponent<SetScreenResolution>();
		GameObject background = new GameObject("mmBackground");
		background.AddComponent<Animation>().clips = new[] { Prefabs.Clip("mmStart", 2), Prefabs.Clip("mmLoop", 4) };
		background.animation["mmLoop"].wrapMode = WrapMode.Loop;
		background.AddComponent<mmPlay>();
		Prefabs.MenuBackground(background.transform);
		GameObject ambience = new GameObject("AmbienceSound");
		ambience.AddComponent<AudioSource>().clip = Prefabs.Sound("ambience");
		ambience.audio.loop = true;
		ambience.AddComponent<SoundVolumeUpdater>();
	}
}
