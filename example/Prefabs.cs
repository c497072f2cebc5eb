// The prefab assets (what Unity's asset files hold), registered under the Resources paths that the game loads,
// and the few helpers that every prefab and scene is made with. Missing art is a blank placeholder.
using System;
using UnityEngine;

public static partial class Prefabs
{
	/// <summary>A blank placeholder texture named by its path.</summary>
	public static Texture2D Tex(string name) { return new Texture2D { name = name }; }
	public static Material Mat(string name) { return new Material(Shader.Find("Diffuse")) { name = name, mainTexture = Tex(name) }; }
	public static AudioClip Sound(string name) { return new AudioClip { name = name }; }
	public static AudioClip[] Sounds(string name, int count)
	{
		AudioClip[] clips = new AudioClip[count];
		for (int i = 0; i < count; i++) clips[i] = Sound(name + i);
		return clips;
	}
	public static AnimationClip Clip(string name, float length) { return new AnimationClip { name = name, length = length }; }
	public static AnimationClip Clip(string name) { return Clip(name, 1); }

	/// <summary>A new object under parent; without one, an inactive root (a prefab is built inactive, so that it gets
	/// no messages, and becomes an asset when it is registered: a prefab that a field names sits under a registered one).</summary>
	public static GameObject Obj(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		if (parent == null) go.SetActive(false);
		else go.transform.parent = parent;
		return go;
	}

	/// <summary>A quad with a renderer: the GUI3D panels, cells and meshes (flat: a box collider added to it fits it).</summary>
	public static GameObject Quad(string name, Transform parent)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<MeshFilter>().sharedMesh = quad;
		go.AddComponent<MeshRenderer>().sharedMaterial = Mat(name);
		return go;
	}

	static Mesh quad = new Mesh { name = "Quad", bounds = new Bounds(Vector3.zero, new Vector3(1, 1, 0)) };

	/// <summary>A prefab that a field names (no path of the game's): registered under Prefabs/name, built by build.</summary>
	public static GameObject Asset(string name, Action<GameObject> build)
	{
		GameObject go = Obj(name, null);
		if (build != null) build(go);
		return Register("Prefabs/" + name, go);
	}

	/// <summary>A unit prefab under Units/name: the unit on its root, its "mesh" (renderer and animations) and its "ceil".</summary>
	public static T UnitPrefab<T>(string name, TeamTypes team, Action<T> setup) where T : Unit
	{
		GameObject go = Obj(name, null);
		go.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
		GameObject mesh = Quad("mesh", go.transform);
		mesh.AddComponent<Animation>();
		GameObject ceil = Quad("ceil", go.transform);
		ceil.AddComponent<Ceil>();
		T u = go.AddComponent<T>();
		u.team = team;
		u.unitName = name;
		u.unitDesc = name;
		u.icoUnitClass = Tex("class_" + name);
		u.aniWalk = Clip("aniWalk", Global.timeToMove);
		u.aniWait = Clip("aniWait", 2);
		u.aniDeath = Clip("aniDeath", 1);
		u.aniHit = Clip("aniHit", 0.3f);
		u.aniWait.wrapMode = WrapMode.Loop;
		u.soundsAttack = Sounds(name + "Attack", 1);
		u.soundsHit = Sounds(name + "Hit", 1);
		u.soundsKnockout = Sounds(name + "Knockout", 1);
		u.ceilNormal = Mat("ceilNormal");
		u.ceilSelected = Mat("ceilSelected");
		u.dropChance = new DropChance();
		if (setup != null) setup(u);
		string range = "Textures/Range_" + u.hitRange + "_" + u.attackType + (u.damageType == DamageTypes.Magic ? "_Magic" : "");
		Register(range, Tex(range));
		return Register("Units/" + name, u);
	}

	/// <summary>Registers a built prefab under its Resources path; from then on it is an asset.</summary>
	public static T Register<T>(string path, T prefab) where T : UnityEngine.Object
	{
		Resources.Register(path, prefab);
		return prefab;
	}

	/// <summary>Every prefab asset that the game loads by path.</summary>
	public static void Register()
	{
		LayerMask.layerNames = new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Ground" };
		Register("Defaults", DefaultsPrefab());
		foreach (string head in new[] { "_Default", "RedBeard", "Bald" })
			Register("heads/" + head, HeadPrefab(head));
		Asset("Grid", o => Quad("grid", o.transform));
		Asset("AttackAreaCube", o => o.AddComponent<MeshRenderer>());
		Asset("MoveArrow", o => Quad("arrow", o.transform));
		foreach (string effect in new[] { "SelectEffect", "EffectLevelUp", "EffectUpgrade", "EffectCritical", "EffectCapture", "EffectParalize", "EffectSoulMove" })
			Asset(effect, o => { o.AddComponent<ParticleSystem>(); Effect(o); });
		Asset("HeroMesh", o => Quad("body", o.transform));
		BattlePrefabs();
		BattleEffects();
		Camp();
		Bosses();
		Trigers();
		Story();
		TurnEffects();
	}

	/// <summary>A registered prefab's transform by its path.</summary>
	public static Transform Get(string path) { return (Transform)Resources.Load(path, typeof(Transform)); }

	public static Head HeadPrefab(string name)
	{
		GameObject go = Obj(name, null);
		Quad("mesh", go.transform);
		return go.AddComponent<Head>();
	}



	/// <summary>The FadeOutIn screen fade with the animations it plays.</summary>
	public static FadeOutIn FadePrefab(Transform parent)
	{
		FadeOutIn fade = Obj("FadeOutIn", parent).AddComponent<FadeOutIn>();
		fade.matFade = Mat("matFade");
		fade.aniFadeOut = Clip("aniFadeOut", 0.5f);
		fade.aniFadeIn = Clip("aniFadeIn", 0.5f);
		return fade;
	}

	static Defaults DefaultsPrefab()
	{
		Defaults d = Obj("Defaults", null).AddComponent<Defaults>();
		d.defaultSoundBeep = Sound("beep");
		d.soundSilent = Sound("silent");
		d.soundButtonPress = Sound("buttonPress");
		d.soundButtonUndo = Sound("buttonUndo");
		d.soundUnitTake = Sound("unitTake");
		d.soundsUnitPut = Sounds("unitPut", 2);
		d.soundNewAchieve = Sound("newAchieve");
		d.soundNewItem = Sound("newItem");
		d.soundsHelper = Sounds("helper", 3);
		d.soundsHero = Sounds("hero", 3);
		d.soundsElder = Sounds("elder", 3);
		d.soundsEnemy1 = Sounds("enemy1_", 3);
		d.soundsEnemy2 = Sounds("enemy2_", 3);
		d.aniDefault = Clip("aniDefault");
		d.icoDefault = Tex("icoDefault");
		d.texDefault = Tex("texDefault");
		d.GUIAtlas = Tex("GUIAtlas");
		d.gameSkin = new GUISkin { name = "gameSkin" };
		d.GUI3DPanel = Quad("GUI3DPanel", d.transform).transform;
		d.GUI3DBox = Quad("GUI3DBox", d.transform).transform;
		d.GUI3DWindow = Quad("GUI3DWindow", d.transform).transform;
		d.fadeEffect = FadePrefab(d.transform);
		return d;
	}
}
