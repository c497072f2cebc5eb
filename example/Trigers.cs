// The trigger prefabs (what Unity's Resources/Trigers folder holds): one a trigger kind, registered under
// Trigers/<name>, where Serializer.GetTriger restores a saved trigger from and the Mine consumable loads MineConsume;
// the boss that AddBoss brings and the dragon of AddBossDragon, and what they show.
using System;
using UnityEngine;

public static partial class Prefabs
{
	/// <summary>A trigger prefab under Trigers/name: its component of type T on the root, activated as type says.</summary>
	public static T TrigerPrefab<T>(string name, ActivationTypes type, Action<T> setup) where T : Triger
	{
		T t = Obj(name, null).AddComponent<T>();
		t.activationType = type;
		if (setup != null) setup(t);
		return Register("Trigers/" + name, t);
	}

	static void Trigers()
	{
		Transform fire = Asset("EffectFire", o => Quad("fire", o.transform)).transform;
		Register("Textures/Range_Hidden", Tex("Range_Hidden"));
		TrigerPrefab<Triger>("Campfire", ActivationTypes.OnTile, t => { t.showEffect = fire; t.soundOnTriger = Sound("fireOn"); t.playTime = 0.5f; });
		TrigerPrefab<ShowHintOn>("HintTalk", ActivationTypes.OnTile, t => t.HintKey = "Что-то здесь не так...");
		TrigerPrefab<ShowHintOn>("HintFilm", ActivationTypes.OnTile, t => { t.HintKey = "Гоблины впереди! Держать строй!"; t.isShowFilm = true; t.isEnemySpeech = false; });
		TrigerPrefab<UnitPresentation>("PresentEgg", ActivationTypes.OnGorizontalLine, t => t.forUnit = Get("Units/SpiderEgg").GetComponent<Unit>());
		TrigerPrefab<ShowSplashTexture>("SplashMap", ActivationTypes.OnTile, t => { t.texture = Tex("splashMap"); t._pos = new Rect(10, 10, 200, 150); t._activateBy = TeamTypes.Player; });
		TrigerPrefab<StartBossState>("BossState", ActivationTypes.OnTile, null);
		ParticleSystem lava = Register("Movies/Lava", Obj("Lava", null).AddComponent<ParticleSystem>());
		TrigerPrefab<VideoCanger>("MovieLava", ActivationTypes.OnTile, t => t.movie_ = lava);
		TrigerPrefab<AddExp>("ExpBonus", ActivationTypes.OnTile, t => t.experience_ = 1000);
		TrigerPrefab<SetCheckPoint>("CheckPoint", ActivationTypes.OnTile, null);
		TrigerPrefab<AddAchievement>("SecretStone", ActivationTypes.OnTile, t => t.achievePref_ = AchievePrefab("Secret"));
		TrigerPrefab<DealDamage>("MineConsume", ActivationTypes.OnTile, t => { Quad("mesh", t.transform); t.showEffect = fire; t.playTime = 0.5f; });

		Unit orc = UnitPrefab<Unit>("OrcChief", TeamTypes.Boss, u => { Stats(u, 300, 30, 4, AttackTypes.Slash3, 1, AITypes.MoveToHero); Obj("skin", u.transform.GetChild(0)).AddComponent<SkinnedMeshRenderer>(); });
		TrigerPrefab<AddBoss>("BossOrcChief", ActivationTypes.OnTile, t => { t.unitToAdd = orc.transform; t.aniPresent = Clip("aniPresent", 1.5f); t.relativePos = new Vector3(0, 0, 5); t.showEffect = fire; });
		TrigerPrefab<AddBossDragon>("BossDragon", ActivationTypes.OnTile, t => { t.unitToAdd = Get("Units/Dragon"); t.relativePos = new Vector3(0, 0, 5); t.showEffect = fire; });
	}
}
