// The scenes (what Unity's scene files hold): each builder creates the scene's objects, their components and
// inspector values, from the prefabs of Prefabs.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>Every level that the game loads by name, in build order (a null builder: not built yet).</summary>
	public static void Register()
	{
		PlayerLoop.RegisterScene("MainMenu", MainMenu);
		PlayerLoop.RegisterScene("Level0", Level0);
		PlayerLoop.RegisterScene("Level1_1", Level1_1);
		PlayerLoop.RegisterScene("Level1_2", Level1_2);
		PlayerLoop.RegisterScene("ComicsIntro", ComicsIntro);
		PlayerLoop.RegisterScene("NewGamePreloader", NewGamePreloader);
		PlayerLoop.RegisterScene("Credits", Credits);
		PlayerLoop.RegisterScene("Preorder", Preorder);
		PlayerLoop.RegisterScene("Develop", Develop);
		PlayerLoop.RegisterScene("ComicsHappyEnd", ComicsHappyEnd);
		PlayerLoop.RegisterScene("MenuSelectWeapon", MenuSelectWeapon);
		PlayerLoop.RegisterScene("Level4_1", Level4_1);
		PlayerLoop.RegisterScene("Level4_2", Level4_2);
		PlayerLoop.RegisterScene("Level4_3", Level4_3);
		PlayerLoop.RegisterScene("Level4_4", Level4_4);
		PlayerLoop.RegisterScene("Level5_1", Level5_1);
		PlayerLoop.RegisterScene("Level2_1", Level2_1);
		PlayerLoop.RegisterScene("Level2_2", Level2_2);
		PlayerLoop.RegisterScene("Level2_3", Level2_3);
		PlayerLoop.RegisterScene("Level2_4", Level2_4);
		PlayerLoop.RegisterScene("Level3_1", Level3_1);
		PlayerLoop.RegisterScene("Level3_2", Level3_2);
	}

	/// <summary>The main camera (tagged MainCamera) with what the GUI3D panels need.</summary>
	public static GameObject MainCamera(Vector3 position, Vector3 euler)
	{
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<AudioListener>();
		cam.transform.position = position;
		cam.transform.eulerAngles = euler;
		return cam;
	}

	/// <summary>The Global object of every scene, with its inspector values.</summary>
	public static Global Global()
	{
		Global g = new GameObject("Global").AddComponent<Global>();
		Defaults d = Defaults.instance;
		g.gameSkin = d.gameSkin;
		g.blinkOnHit = Prefabs.Mat("blinkOnHit");
		g.blinkOnHeal = Prefabs.Mat("blinkOnHeal");
		g.blinkOnBuff = Prefabs.Mat("blinkOnBuff");
		g.blinkOnCrit = Prefabs.Mat("blinkOnCrit");
		g.dragShadow = Prefabs.Mat("dragShadow");
		g.normal3DBack = Prefabs.Mat("normal3DBack");
		g.select3DBack = Prefabs.Mat("select3DBack");
		g.curArrow = g.curArrowPixel = Prefabs.Tex("curArrow");
		g.curArrowPressed = g.curArrowPressedPixel = Prefabs.Tex("curArrowPressed");
		g.curArrawBlocked = g.curArrawBlockedPixel = Prefabs.Tex("curArrawBlocked");
		g.curSelectUnit = g.curSelectUnitPixel = Prefabs.Tex("curSelectUnit");
		g.curSelectCeil = g.curSelectCeilPixel = Prefabs.Tex("curSelectCeil");
		g.texUpgradeArrow = Prefabs.Tex("texUpgradeArrow");
		g.texHBBack = Prefabs.Tex("texHBBack");
		g.texHBFront = Prefabs.Tex("texHBFront");
		g.texHBEnemy = Prefabs.Tex("texHBEnemy");
		g.texHBNetral = Prefabs.Tex("texHBNetral");
		g.gridPref = Prefabs.Get("Prefabs/Grid");
		g.attackAreaCube = Prefabs.Get("Prefabs/AttackAreaCube");
		g.selectEffect = Prefabs.Get("Prefabs/SelectEffect");
		g.moveArrow = Prefabs.Get("Prefabs/MoveArrow");
		g.effectLevelUp = Prefabs.Get("Prefabs/EffectLevelUp");
		g.effectUpgrade = Prefabs.Get("Prefabs/EffectUpgrade");
		g.effectCritical = Prefabs.Get("Prefabs/EffectCritical");
		g.effectCapture = Prefabs.Get("Prefabs/EffectCapture");
		g.effectParalize = Prefabs.Get("Prefabs/EffectParalize");
		g.effectSoulMove = Prefabs.Get("Prefabs/EffectSoulMove");
		g.soundLevelUp = Prefabs.Sound("levelUp");
		g.soundUpgrade = Prefabs.Sound("upgrade");
		g.soundCritical = Prefabs.Sound("critical");
		g.soundAvoid = Prefabs.Sound("avoid");
		g.soundCapture = Prefabs.Sound("capture");
		g.aniAvoid = Prefabs.Clip("aniAvoid", 0.5f);
		g.KnockoutPhrases = new[] { "Ой!", "Я ещё вернусь!" };
		return g;
	}
}
