// The battle prefabs (what Unity's Resources folder holds for a battle): units under Units/<name>, the hero's items
// under Items/, the achievements the battle updates under Achievements/<name>, the consumables that drop under
// Trigers/Consume<type><Name>. Battle scenes place units with Scenes.Place.
using System;
using UnityEngine;

public static partial class Prefabs
{
	/// <summary>A unit's main inspector values (a unit of the first level).</summary>
	public static T Stats<T>(T u, float life, float damage, float initiative, AttackTypes attack, int range, AITypes ai) where T : Unit
	{
		u.maxLife = u.life = life;
		u.damage = damage;
		u.initiative = initiative;
		u.attackType = attack;
		u.hitRange = range;
		u.unitAI = ai;
		u.level = 1;
		return u;
	}

	static void BattlePrefabs()
	{
		Asset("FireSoul", o => {
			o.AddComponent<ParticleSystem>();
			o.AddComponent<MeshRenderer>();
			o.AddComponent<FireController>().colors = new[] { Color.red, new Color(1, 0.5f, 0), Color.yellow, Color.grey };
		});
		for (int i = 0; i < 12; i++)
			Asset("Consume" + i, o => o.AddComponent<MeshRenderer>().sharedMaterial = Mat(o.name));
		Asset("HelperMesh", o => Quad("mesh", o.transform));
		Asset("EffectRedArrows", null);
		Register("Movies/Clouds", Obj("Clouds", null).AddComponent<ParticleSystem>());
		foreach (string name in new[] { "Explorer", "Knockouts", "Combo", "Undertaker", "Caregiver", "Manager", "Scrooge", "Consumer", "Tactic" })
			AchievePrefab(name);
		ItemPrefab("WoodenSword", Item.ItemTypes.Weapon, 120, 0);
		ItemPrefab("LeatherHelm", Item.ItemTypes.Helm, 100, 10);
		string[] consumes = { "None", "Soul", "TurnBack", "Heal", "Bomb", "LevelUp", "Shield", "Cookies", "Mine", "Paralyze", "SuperChest", "Mortire" };
		for (int i = 1; i < consumes.Length; i++)
		{
			AddConsume drop = Obj("Consume" + i + consumes[i], null).AddComponent<AddConsume>();
			drop.consumeType = (ConsumeTypes)i;
			drop.unitName = drop.unitDesc = consumes[i];
			drop.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.1f, 0.6f); // flat on the ground
			Quad("mesh", drop.transform);
			Register("Trigers/" + drop.name, drop);
		}
		AddExp bounty = Obj("Bounty", null).AddComponent<AddExp>();
		Register("Trigers/Bounty", bounty).experience_ = 100;

		// The player's squad and the classes its units upgrade to at every fifth level.
		Unit warrior = UnitPrefab<Unit>("DwarfWarrior", TeamTypes.Player, u => { Stats(u, 160, 45, 5, AttackTypes.Slash2, 1, AITypes.None).level = 5; u.defence = 10; });
		Unit guard = UnitPrefab<Unit>("DwarfGuard", TeamTypes.Player, u => { Stats(u, 200, 30, 4, AttackTypes.Point, 1, AITypes.None).level = 5; u.defence = 30; });
		Unit sniper = UnitPrefab<Unit>("DwarfSniper", TeamTypes.Player, u => Stats(u, 90, 35, 8, AttackTypes.Line, 4, AITypes.None).level = 5);
		UnitPrefab<Unit>("Dwarf", TeamTypes.Player, u => { Stats(u, 80, 25, 5, AttackTypes.Point, 1, AITypes.None).upgradeTo = new[] { warrior, guard }; u.defence = 5; });
		UnitPrefab<Unit>("DwarfArcher", TeamTypes.Player, u => Stats(u, 50, 18, 7, AttackTypes.Line, 3, AITypes.None).upgradeTo = new[] { sniper });
		UnitPrefab<Healer>("DwarfHealer", TeamTypes.Player, u => Stats(u, 50, 15, 4, AttackTypes.HealPoint, 2, AITypes.None));
		UnitPrefab<Unit>("Dwarf4_2blaster2", TeamTypes.Player, null); // the game menu's picture when the field holds no other unit
		UnitPrefab<HeroHealer>("Elder", TeamTypes.Player, u => HeroParts(Stats(u, 120, 20, 5, AttackTypes.HealCross5, 1, AITypes.None)));
		UnitPrefab<Hero>("Hero", TeamTypes.Player, h => HeroParts(Stats(h, 120, 30, 6, AttackTypes.Point, 1, AITypes.None)));

		// The enemies: one a kind of AI and attack area.
		UnitPrefab<Unit>("Goblin", TeamTypes.Enemy1, u => Stats(u, 40, 12, 6, AttackTypes.Point, 1, AITypes.Attack));
		UnitPrefab<Unit>("GoblinScout", TeamTypes.Enemy1, u => Stats(u, 30, 10, 9, AttackTypes.Point, 1, AITypes.MoveForward));
		UnitPrefab<Unit>("GoblinThief", TeamTypes.Enemy1, u => { Stats(u, 25, 8, 10, AttackTypes.Point, 1, AITypes.MoveBack).dexterity = 30;
			u.dropChance = new DropChance { chance = 100, dropItems = new[] { new DropChance.DropEntry { chance = 1, item = Get("Trigers/Consume5LevelUp") } } }; });
		UnitPrefab<Unit>("GoblinArcher", TeamTypes.Enemy1, u => Stats(u, 30, 10, 7, AttackTypes.Line, 3, AITypes.RangeAttack));
		UnitPrefab<Unit>("GoblinShaman", TeamTypes.Enemy1, u => { Stats(u, 35, 10, 4, AttackTypes.Cross5, 2, AITypes.HoldPosition).damageType = DamageTypes.Magic; u.magicDefence = 30; });
		UnitPrefab<Unit>("GoblinBombard", TeamTypes.Enemy1, u => Stats(u, 35, 8, 3, AttackTypes.Explosion9, 2, AITypes.DoNotMove));
		UnitPrefab<Unit>("Wolf", TeamTypes.Enemy1, u => { Stats(u, 30, 9, 8, AttackTypes.Slash3, 1, AITypes.Random).critical = 20; });
		UnitPrefab<Unit>("Bat", TeamTypes.Enemy1, u => Stats(u, 20, 6, 9, AttackTypes.AllAround, 1, AITypes.None).dexterity = 20);
		UnitPrefab<Unit>("Orc", TeamTypes.Enemy1, u => { Stats(u, 90, 20, 3, AttackTypes.Slash2, 1, AITypes.MoveToHero).defence = 20; u.ExpCoefForUnit = 2; u.regeneration = 5; });
		UnitPrefab<Healer>("GoblinHealer", TeamTypes.Enemy1, u => Stats(u, 30, 12, 5, AttackTypes.HealPoint, 2, AITypes.BufferAttack));
		UnitPrefab<BufferDamage>("GoblinDrummer", TeamTypes.Enemy1, u => Stats(u, 30, 10, 8, AttackTypes.FwdPointFirst, 2, AITypes.BufferAttack));
		UnitPrefab<BufferDefence>("GoblinShield", TeamTypes.Enemy1, u => Stats(u, 30, 20, 8, AttackTypes.FwdPointFirst, 2, AITypes.BufferAttack));
		UnitPrefab<BufferTurn>("GoblinHorn", TeamTypes.Enemy1, u => Stats(u, 30, 0, 9, AttackTypes.FwdPointFirst, 2, AITypes.BufferAttack));
		UnitPrefab<Kamikadze>("GoblinBomber", TeamTypes.Enemy1, u => Stats(u, 20, 5, 2, AttackTypes.Point, 1, AITypes.MoveForward).damageOnKnockout = 30);
		Unit spider = UnitPrefab<Unit>("Spider", TeamTypes.Enemy1, u => Stats(u, 25, 8, 7, AttackTypes.Point, 1, AITypes.Attack));
		UnitPrefab<UnitEgg>("SpiderEgg", TeamTypes.Enemy1, u => { Stats(u, 30, 0, 0, AttackTypes.None, 1, AITypes.DoNotMove).childUnit_ = spider; u.childAddLevel_ = 1; u.ExpCoefForUnit = 0.5f; });
		UnitPrefab<Rock>("Rock", TeamTypes.None, u => { Stats(u, 500, 0, 0, AttackTypes.None, 1, AITypes.DoNotMove).ExpCoefForUnit = 0; u.isUnitDesrc = false; });
	}

	/// <summary>What a hero holds besides a unit's values: its abilities (each level changes its parameters and puts
	/// its mesh on the model), the empty inventory cell, the inventory button and its upgrade "classes" (the hero itself,
	/// one a choosable ability).</summary>
	static void HeroParts(Hero h)
	{
		if (abilities == null)
		{
			abilities = new[] { Ability("Strength", 0, 8, 0), Ability("Health", 25, 0, 0), Ability("Armor", 0, 0, 8) };
			emptyCell = Asset("EmptyCell", o => ItemParts(o, Item.ItemTypes.Weapon, 100, 0)).GetComponent<Item>();
		}
		h.abilities = abilities;
		h.upgradeTo = new Unit[] { h, h, h };
		h.emptyCell = emptyCell;
		h.matSelect = Mat("matSelect");
		h.matNormal = Mat("matNormal");
		h.matUsed = Mat("matUsed");
		h.texStaff = h.texStaffActive = h.texStaffHover = Tex("texStaff");
		h.moneyHatSound = Sound("moneyHat");
	}

	static Hero.Ability[] abilities;
	static Item emptyCell;

	static Hero.Ability Ability(string name, float health, float damage, float defence)
	{
		Hero.Ability a = new Hero.Ability { name = name, levelParams = new Hero.AbilityParams[4] };
		for (int i = 0; i < a.levelParams.Length; i++)
			a.levelParams[i] = new Hero.AbilityParams { addHealth = health * i, addDamage = damage * i, addDefence = defence * i, ico = Tex(name + i),
				mesh = Asset(name + i, o => Quad("mesh", o.transform).renderer.sharedMaterial = Mat(o.name)).transform };
		return a;
	}

	static Item ItemPrefab(string name, Item.ItemTypes type, float damage, float defence)
	{
		GameObject go = Obj(name, null);
		ItemParts(go, type, damage, defence);
		return Register("Items/" + name, go.GetComponent<Item>());
	}

	/// <summary>An item of three qualities: its mesh and back (the inventory foto) and its parameters.</summary>
	static void ItemParts(GameObject go, Item.ItemTypes type, float damage, float defence)
	{
		Quad("mesh", go.transform);
		Quad("back", go.transform);
		Item item = go.AddComponent<Item>();
		item.type = type;
		item.ico = Tex("ico" + go.name);
		item.qualityParams = new Item.ItemParams[3];
		for (int q = 0; q < 3; q++)
			item.qualityParams[q] = new Item.ItemParams { name = go.name, material = Mat(go.name + q), qualityIco = Tex("quality" + q), damage = damage + 10 * q,
				defence = defence * (q + 1), initiative = 3, critical = 0, dexterity = 0, attackPicture = Tex("Range_1_Point"), sounds = Sounds(go.name, 1) };
	}

	static Achieve AchievePrefab(string name)
	{
		Achieve a = Obj(name, null).AddComponent<Achieve>();
		a.type = Achieve.AchieveTypes.Progress;
		a.descr = name;
		a.showProgress = new[] { 100, 500, 2000 };
		a.pictures = new[] { Tex(name + 0), Tex(name + 1), Tex(name + 2), Tex(name + 3) };
		return Register("Achievements/" + name, a);
	}
}
