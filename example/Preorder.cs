// The scene Preorder: the demo's buy page (ComicsPreorder: the game's screens, the Buy button, the studio's links),
// leading back to MainMenu.
using UnityEngine;

public static partial class Scenes
{
	public static void Preorder()
	{
		MainCamera(new Vector3(0, 1, -10), Vector3.zero).AddComponent<GUI3D>();
		Global();
		ComicsPreorder preorder = new GameObject("Preorder").AddComponent<ComicsPreorder>();
		preorder.nextLevel = LevelTypes.MainMenu;
		preorder.backGround = Prefabs.Tex("preorderBack");
		preorder.screens = Prefabs.Tex("preorderScreens");
		preorder.logo = Prefabs.Tex("bravadaLogo");
		preorder.logoSelected = Prefabs.Tex("bravadaLogoActive");
		preorder.site = Prefabs.Tex("site");
		preorder.siteSelected = Prefabs.Tex("siteSelected");
		preorder.allRights = Prefabs.Tex("allRights");
		preorder.texYoutube = Prefabs.Tex("youtube");
		preorder.texTwitter = Prefabs.Tex("twitter");
		preorder.texFacebook = Prefabs.Tex("facebook");
		preorder.texVK = Prefabs.Tex("vk");
		preorder.music = Prefabs.Sound("preorderMusic");
	}
}
