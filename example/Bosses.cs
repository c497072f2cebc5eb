// The bosses (BigUnit: a unit on a block of cells) under Units/<name>, with what they bring (eggs, small slimes,
// bushes, the orc's mortars, horn and barrel), their achievements and effects; and a battle level a boss fight: the
// squad steps on the boss state (StartBossState) in its first row and meets the boss ahead.
using System;
using UnityEngine;

public static partial class Prefabs
{
	/// <summary>A boss of width x height cells with its skinned model ("skin" under its mesh, that AddBoss shows);
	/// its first attack is its own until a turn chooses one of attacks.</summary>
	static T Boss<T>(string name, int width, int height, float life, AITypes ai, AttackWalues[] attacks, Action<T> setup) where T : BigUnit
	{
		return UnitPrefab<T>(name, TeamTypes.Boss, u => {
			Stats(u, life, attacks[0].damage, 5, attacks[0].attackType, attacks[0].hitRange, ai);
			u.unitWidth = width;
			u.unitHeight = height;
			u.bossAttacks = attacks;
			Obj("skin", u.transform.GetChild(0)).AddComponent<SkinnedMeshRenderer>();
			setup(u);
		});
	}

	static AttackWalues Attack(AttackTypes type, float damage, int range)
	{
		return new AttackWalues { attackType = type, damage = damage, hitRange = range, soundAttack = Sound(type + "Sound") };
	}

	static Transform Skin(Unit u) { return u.transform.GetChild(0).GetChild(0); }

	static void Bosses()
	{
		foreach (string name in new[] { "BossDragon", "BossFenix", "BossOrc", "BossSlime", "BossLog" })
			AchievePrefab(name).showProgress = new[] { 1, 2, 3 }; // progress: the difficulty it was beaten on, 1-3
		Transform fire = Asset("EffectBossFire", o => o.AddComponent<DestroyAfter>()).transform;
		Transform bullet = Asset("BossBullet", o => { Quad("mesh", o.transform); o.AddComponent<DestroyAfter>().afterTime = 1; }).transform;

		// The dragon: three forms (it teleports into the next every second turn: close in to breathe and paralyse, away to
		// heal, anywhere to copy the squad); reborn as two smaller dragons.
		DragonForms[] forms = {
			new DragonForms { name = "fire", formAttacks = new[] { Attack(AttackTypes.LineForBig, 40, 4), Attack(AttackTypes.LineForBig, 5, 4) }, isMelee = true },
			new DragonForms { name = "heal", formAttacks = new[] { Attack(AttackTypes.HealPointForBig, 60, 9), Attack(AttackTypes.PointForBig, 30, 2) }, defence = 20 },
			new DragonForms { name = "copy", formAttacks = new[] { Attack(AttackTypes.Cross5ForBig, 3, 6), Attack(AttackTypes.PointForBig, 40, 1) }, magicDefence = 20 } };
		foreach (DragonForms f in forms)
		{
			f.material = Mat("dragon_" + f.name);
			f.effectTeleportIn = f.effectTeleportOut = f.breathBullet = fire;
		}
		Action<BossDragon> dragon = u => {
			u.skinedRender = Skin(u).renderer;
			u.headTrans = Skin(u);
			u.dragonBulletEffect = u.effectCopyUnit = fire;
			u.aniAttack = Clip("aniAttack");
			u.aniTeleport1 = Clip("aniTeleport1", 0.5f);
			u.aniTeleport2 = Clip("aniTeleport2", 0.5f);
			u.soundTeleport = Sound("teleport");
			u.dragonForms = forms;
			u.teleportEvery = 2;
		};
		BossDragon small = Boss("DragonSmall", 2, 2, 200, AITypes.Dragon, forms[0].formAttacks, dragon);
		Boss<BossDragon>("Dragon", 3, 3, 600, AITypes.Dragon, forms[0].formAttacks, u => { dragon(u); u.rebornDragons = new[] { small, small }; });

		// The phoenix: pecks, beats its wings, burns its respawn pads (the level sets them); lays eggs as it moves.
		Unit chick = UnitPrefab<Unit>("FenixChick", TeamTypes.Boss, u => Stats(u, 30, 10, 7, AttackTypes.Point, 1, AITypes.Attack));
		UnitEgg egg = UnitPrefab<UnitEgg>("FenixEgg", TeamTypes.Boss, u => {
			Stats(u, 20, 0, 0, AttackTypes.None, 1, AITypes.DoNotMove).childUnit_ = chick;
			u.childTeam_ = TeamTypes.Boss;
		});
		Boss<BossFenix>("Phoenix", 2, 2, 150, AITypes.AttackRandomForBig, new[] { Attack(AttackTypes.PointForBig, 30, 1),
			Attack(AttackTypes.AllForBig, 15, 1), Attack(AttackTypes.CustomForBoss, 50, 0) }, u => {
			u.aniAttack = Clip("aniAttack");
			u.aniRespawn = Clip("aniRespawn");
			u.effectFireAttack = u.effectKnockoutToResp = u.effectRespawn = u.effectWings = fire;
			u.soundRespawn = Sound("respawn");
			u.soundRespawnFire = Sound("respawnFire");
			u.eggEtalon = egg.transform;
		});

		// The orc: its horn calls goblins, its barrel feeds it, its four mortars (two rows before it) shoot.
		Unit horn = UnitPrefab<Unit>("OrcHorn", TeamTypes.Boss, u => Stats(u, 100, 0, 0, AttackTypes.None, 1, AITypes.DoNotMove));
		Unit barrel = UnitPrefab<Unit>("OrcBarrel", TeamTypes.Boss, u => Stats(u, 100, 0, 0, AttackTypes.None, 1, AITypes.DoNotMove));
		UnitPrefab<MortireBoss>("OrcMortar", TeamTypes.Boss, u => {
			Stats(u, 150, 0, 0, AttackTypes.None, 1, AITypes.DoNotMove).ExpCoefForUnit = 0;
			u.mortirePrepared = Clip("aniPrepared", 0.5f);
			u.mortireParams = new Consumes.ConsumeParams { type = ConsumeTypes.Mortire, name = "Мортира", content = new GUIContent(), object3D = Get("Prefabs/Consume11") };
		});
		Boss<BossOrc>("OrcWarlord", 2, 2, 500, AITypes.DoNotMove, new[] { Attack(AttackTypes.None, 0, 1) }, u => {
			u.helpUnits = new[] { Get("Units/Goblin").GetComponent<Unit>(), Get("Units/GoblinArcher").GetComponent<Unit>() };
			u.aniAttack = Clip("aniAttack");
			u.aniEating = Clip("aniEating");
			u.aniHorn = Clip("aniHorn");
			u.effectEating = u.effectHorn = fire;
			u.soundHeal = Sound("heal");
			u.soundEating = Sound("eating");
			u.soundHorn = Sound("horn");
			u.soundsToking = Sounds("orcToking", 4);
			u.healLife = 100;
		});

		// The slime drops down (AddBoss) and throws out small slimes when hit.
		Unit slime = UnitPrefab<Unit>("SlimeSmall", TeamTypes.Boss, u => Stats(u, 30, 8, 6, AttackTypes.Point, 1, AITypes.Attack));
		Unit bigSlime = Boss<BossSlime>("Slime", 3, 3, 400, AITypes.MoveToHeroForBig, new[] { Attack(AttackTypes.PointForBig, 30, 1),
			Attack(AttackTypes.AllForBig, 15, 1) }, u => {
			u.childSlime = slime;
			u.transform.GetChild(0).animation.clips = new[] { Clip("BossSlimeDropDown") };
		});
		TrigerPrefab<AddBoss>("BossSlime", ActivationTypes.OnTile, t => { t.unitToAdd = bigSlime.transform; t.aniPresent = Clip("aniPresent", 1); t.relativePos = new Vector3(-1, 0, 3); });

		// The log captures three units and grows bushes at the sides, or fires its bullet on a cross.
		UnitPrefab<Unit>("ZBush", TeamTypes.Boss, u => Stats(u, 40, 0, 0, AttackTypes.None, 1, AITypes.DoNotMove).ExpCoefForUnit = 0);
		Boss<BossTree>("Log", 3, 3, 500, AITypes.DoNotMove, new[] { Attack(AttackTypes.X3PointForBig, 10, 1), Attack(AttackTypes.Cross5ForBig, 30, 5) }, u => {
			u.aniAttack = Clip("aniAttack");
			u.headTrans = Skin(u);
			u.treeBulletEffect = bullet;
			u.shotEffect = fire;
		});

		// The training dragon breathes along a line.
		Boss<BossTraining>("TrainingDragon", 2, 2, 150, AITypes.MoveToHeroForBig, new[] { Attack(AttackTypes.LineForBig, 15, 4) }, u => {
			u.aniAttack = Clip("aniAttack");
			u.headTrans = Skin(u);
			u.dragonBulletEffect = fire;
		});
	}
}

public static partial class Scenes
{
	/// <summary>The squad at the foot of the column; the boss state on its first step.</summary>
	static void BossBattle()
	{
		Battle(4);
		Squad();
		PlaceTriger("BossState", 4, 6);
	}

	/// <summary>The dragon, brought by the AddBossDragon trigger on the squad's second row; three bombs to pick up at
	/// the sides of the squad (a level-one squad does not outlast the dragon's six hundred without them).</summary>
	public static void Level2_1()
	{
		BossBattle();
		PlaceTriger("BossDragon", 5, 7);
		PlaceTriger("Consume4Bomb", 3, 5);
		PlaceTriger("Consume4Bomb", 3, 6);
		PlaceTriger("Consume4Bomb", 7, 6);
	}

	/// <summary>The phoenix between its two respawn pads.</summary>
	public static void Level2_2()
	{
		BossBattle();
		((BossFenix)Place("Phoenix", 5, 11)).respawnPoses = new[] { new Vector3(2, 0, 13), new Vector3(8, 0, 13) };
	}

	/// <summary>The orc with its horn and barrel beside it and its mortars two rows before it; the artillery that
	/// the mortars shoot through.</summary>
	public static void Level2_3()
	{
		BossBattle();
		Place("OrcWarlord", 5, 13);
		Place("OrcHorn", 4, 13);
		Place("OrcBarrel", 7, 13);
		for (int x = 4; x < 8; x++)
			Place("OrcMortar", x, 11);
		Artillery(40, 20);
	}

	/// <summary>The slime drops (AddBoss) onto the goblins and the rock ahead when the squad reaches its second row.</summary>
	public static void Level2_4()
	{
		BossBattle();
		PlaceTriger("BossSlime", 5, 7);
		Place("GoblinBombard", 4, 11);
		Place("Rock", 5, 11);
		Place("GoblinBombard", 6, 12);
	}

	/// <summary>The log, with bushes growing beside the squad.</summary>
	public static void Level3_1()
	{
		BossBattle();
		Place("Log", 4, 11);
	}

	/// <summary>The training dragon.</summary>
	public static void Level3_2()
	{
		BossBattle();
		Place("TrainingDragon", 5, 10);
	}
}
