/*
 * Base behaviour of every unit on the battle grid: setup in Awake and Start, dragging and swapping
 * on the board, the short, full and upgrade windows drawn through OnGui, attack resolution, damage
 * and death, experience, capture and paralysis, saving of parameters, and AI movement. Attack
 * looks up a target selector in STFunctions by attackType; the selector fills activeTargets and
 * AttackEffectPosition, then InputDamage runs on each target and the visuals are queued as
 * TimeLine points. On computer turns OnAIMove runs, a routine that SetCommandTo and CaptureStop
 * take from AIFunctions by unitAI. Per-frame motion runs through the OnUpdate delegate: moves and
 * lunges add ShowTransform and ShowCeilMove to it, and StopMoving or ShowHitOnActiveTargets3
 * remove them. Static fields such as ActiveDescrUnit, activeUpgradeUnit and totalExp are shared by
 * all units.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;


/// <summary>
/// Класс Юнит, явдяется родительским для всех видов юнитов в игре
/// </summary>
public class Unit : Tile {
	/// <summary>
	/// Every fifth level is an upgrade point. AddExp checks (level + 1) % levelToUpgrde == 0, so a
	/// player unit at level 4 with at least one upgradeTo entry gets the upgrade menu queued
	/// instead of becoming level 5, and level 9 does the same on the way to 10.
	/// </summary>
	public const int levelToUpgrde = 5;
	/// <summary>
	/// Maps each AITypes value to the static routine run for a computer-controlled unit's move.
	/// SetCommandTo and CaptureStop read it with the indexer, so a unitAI value without an entry
	/// here throws KeyNotFoundException when a non-player unit is set up or released from capture.
	/// </summary>
	protected static Dictionary<AITypes, AIFunction> AIFunctions = new Dictionary<AITypes, AIFunction> {
		{ AITypes.None, AINone },
		{ AITypes.HoldPosition, AIHoldPosition },
		{ AITypes.MoveForward, AIMoveForward },
		{ AITypes.MoveToHero, AIMoveToHero },
		{ AITypes.Attack, AIAttack },
		{ AITypes.DoNotMove, AIDoNotMove },
		{ AITypes.MoveBack, AIMoveBack },
		{ AITypes.Random, AIRandom },
		{ AITypes.RangeAttack, AIRangeAttack },
		{ AITypes.BufferAttack, AIBufferAttack },
		{ AITypes.MoveToHeroForBig, AIMoveToHeroForBig },
		{ AITypes.AttackRandomForBig, AIMoveToRandomForBig },
		{ AITypes.Dragon, AIDragon },
	};
	/// <summary>
	/// Attack looks up the target selector for attackType here. Several keys share a selector:
	/// HealCross5 and HealExplosion9 use the same search as Cross5 and Explosion9, and BuffPoint
	/// uses STPoint, so those kinds differ only in what other code does with the chosen targets. A
	/// key that is not listed throws on lookup.
	/// </summary>
	protected static Dictionary<AttackTypes, STFunction> STFunctions = new Dictionary<AttackTypes,STFunction> {
		{ AttackTypes.None, STNone },
		{ AttackTypes.Point, STPoint },
		{ AttackTypes.Cross5, STCross5 },
		{ AttackTypes.Explosion9, STExplosion9 },
		{ AttackTypes.Line, STLine },
		{ AttackTypes.AllAround, STAllAround },
		{ AttackTypes.Slash2, STSlash2 },
		{ AttackTypes.Slash3, STSlash3 },
		{ AttackTypes.HealPoint, STHealPoint },
		{ AttackTypes.HealCross5, STCross5 },
		{ AttackTypes.HealExplosion9, STExplosion9 },
		{ AttackTypes.HealSlash2, STHealSlash2 },
		{ AttackTypes.FwdPointInit, STForwardPointInitiative },
		{ AttackTypes.FwdLineRange, STForwardLineRange },
		{ AttackTypes.FwdPointFirst, STForwardPointFirst },
		{ AttackTypes.BuffPoint, STPoint },
		{ AttackTypes.CustomForBoss, STCustomForBoss },
		{ AttackTypes.PointForBig, STPointForBig },
		{ AttackTypes.AllForBig, STAllForBig },
		{ AttackTypes.LineForBig, STLineForBig },
		{ AttackTypes.X3PointForBig, STX3PointForBig },
		{ AttackTypes.Cross5ForBig, STCross5ForBig },
		{ AttackTypes.HealPointForBig, STHealPointForBig },
	};
	/// <summary>
	/// Suffix of the attack-area highlight texture. UpdateAttackAreaMaterial builds
	/// "Textures/AttackArea_" + hitRange + "_" + suffix, so a unit with hitRange 2 and
	/// AttackTypes.Line loads "Textures/AttackArea_2_line", while most other kinds share the
	/// "point" picture for their range. Every attackType in use needs an entry.
	/// </summary>
	protected static Dictionary<AttackTypes, string> AttackAreaTex = new Dictionary<AttackTypes, string> {
		{ AttackTypes.None, "point" },
		{ AttackTypes.Point, "point" },
		{ AttackTypes.Cross5, "point" },
		{ AttackTypes.Explosion9, "point" },
		{ AttackTypes.Line, "line" },
		{ AttackTypes.AllAround, "point" },
		{ AttackTypes.Slash2, "point" },
		{ AttackTypes.Slash3, "point" },
		{ AttackTypes.HealPoint, "point" },
		{ AttackTypes.HealCross5, "point" },
		{ AttackTypes.HealExplosion9, "point" },
		{ AttackTypes.HealSlash2, "point" },
		{ AttackTypes.FwdPointInit, "point" },
		{ AttackTypes.FwdLineRange, "point" },
		{ AttackTypes.FwdPointFirst, "fwdPoint" },
		{ AttackTypes.BuffPoint, "point" },
		{ AttackTypes.CustomForBoss, "point" },
		{ AttackTypes.PointForBig, "point" },
		{ AttackTypes.AllForBig, "point" },
		{ AttackTypes.LineForBig, "point" },
		{ AttackTypes.X3PointForBig, "point" },
		{ AttackTypes.Cross5ForBig, "point" },
		{ AttackTypes.HealPointForBig, "point" },
	};
	// Точки в которые перемещается юнит ОКО которого указано
	public static Vector2[] circular = new Vector2[] { new Vector2(-1, 1), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(1, -1), new Vector2(0, -1), new Vector2(-1, -1), new Vector2(-1, 0),
																			new Vector2(-1, 1), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(1, -1), new Vector2(0, -1), new Vector2(-1, -1), new Vector2(-1, 0) };

	/// <summary>
	/// Per-level multiplier for maxLife and damage. SetLevel raises it to the number of levels
	/// gained, so with a value of 1.1 two levels multiply both stats by 1.21. It is read from
	/// Global.unitGrainByLevel once, when the static fields of Unit are initialised.
	/// </summary>
	protected static float grainByLvl = 1f + Global.unitGrainByLevel;// прирост здоровья и урона юнита

	/// <summary>
	/// Smallest width in pixels of a stat bar in GUIDrawDescription; the value-scaled part is added
	/// on top, so a zero stat still leaves room for its number.
	/// </summary>
	static float progMinWidth = 30;
	/// <summary>
	/// Layer mask for the drag raycast in OnMouseDrag. OnMouseDown replaces it with the mask of the
	/// "Ground" layer each time a unit takes control, before any drag reads it.
	/// </summary>
	static LayerMask groundMask = 256;
	/// <summary>
	/// Side in pixels of each model picture in the upgrade window. The row holds the unit, an arrow
	/// and one slot per upgrade, so its width is upgradeFotoSize * (upgradeTo.Length + 2); with two
	/// upgrades that is 512, and the row starts (800 - 512) / 2 = 144 pixels into the 800-pixel
	/// window.
	/// </summary>
	protected static float upgradeFotoSize = 128;
	/// <summary>
	/// Half-size in cells of the square a unit may be dropped into outside tactic state.
	/// ShowCeilsForMove turns it into a rect dragDistance * 2 + 0.99 = 6.99 wide around pos, which
	/// is seven cells.
	/// </summary>
	static int dragDistance = 3;
	/// <summary>
	/// Experience earned by the current Attack, keyed by the killed unit's position string, with x
	/// the experience amount and y the victim's level. Attack clears it first, so it only ever
	/// holds the kills of one attack; more than one entry counts as a combo.
	/// </summary>
	protected static Dictionary<string, Vector2> totalExp = new Dictionary<string, Vector2>(9);

	/// <summary>
	/// Alpha given to every attack-area tint in UpdateAttackAreaMaterial, so the highlight stays
	/// see-through over the board.
	/// </summary>
	protected static float AttackAreaAlpha = 0.3f;
	/// <summary>
	/// Unit whose full information window is open, or null. While it is set, ShowDescription and
	/// HideDescription on a described unit go to that window instead of the short panel, and
	/// RemoveFromArrays closes it whenever any unit leaves the board.
	/// </summary>
	public static Unit ActiveDescrUnit = null;			// Апгрейд юнит с  описанием
	/// <summary>
	/// ShowUpgradeMenu sets it to the unit that opened the upgrade window.
	/// </summary>
	public static Unit activeUpgradeUnit = null;		// Юнит который улучшаетсся если null - то нет улучшения
	/// <summary>
	/// Vertical offsets applied to short models in the upgrade window. ShowUpgradeMenu and
	/// CreateUpgradeFotos shift a picture's y by this amount, and GUIDrawSelectUpgrade adds it back
	/// to the highlight rect so the highlight lines up with the unshifted slot.
	/// </summary>
	public static float unitFotoBackShift = 0;
	public static float upgradeFotoBackShift = 0;
	/// <summary>
	/// All lng_ strings are fetched through ClientSQL.GetTranslate while the static fields
	/// initialise, so they keep the translation active at that moment for the rest of the run.
	/// </summary>
	static string lng_information = ClientSQL.GetTranslate("Информация");
	protected static string lng_attackRange = ClientSQL.GetTranslate("Тип атаки") + ":";
	public static string lng_hire = ClientSQL.GetTranslate("Нанять");
	static string lng_sell = ClientSQL.GetTranslate("Выгнать");
	public static string lng_info = ClientSQL.GetTranslate("Описание") + ":";
	protected static string lng_to = " " + ClientSQL.GetTranslate("до");
	protected static string lng_next = ClientSQL.GetTranslate("Следующее") + " ";
	/// <summary>
	/// Four labels separated by newlines, drawn as one label beside the four bars of
	/// GUIDrawDescription in the same order: life, damage, defence, initiative.
	/// </summary>
	public static string lng_params = ClientSQL.GetTranslate("Здоровье") + "\n" + ClientSQL.GetTranslate("Атака") + "\n" + ClientSQL.GetTranslate("Защита") + "\n" + ClientSQL.GetTranslate("Скорость");
	public static string lng_regeneration = ClientSQL.GetTranslate("Регенерация");
	public static string lng_critical = ClientSQL.GetTranslate("Критический");
	public static string lng_dexterity = ClientSQL.GetTranslate("Уклонение");
	static string lng_damageBuff = ClientSQL.GetTranslate("Усиление");
	static string lng_defenceShield = ClientSQL.GetTranslate("Щит");
	public static string lng_attackX = ClientSQL.GetTranslate("Атак х");
	public static string lng_hireMessage = ClientSQL.GetTranslate("Вы уверены что хотите нанять юнита") + " ";
	static string lng_fireMessage = ClientSQL.GetTranslate("Вы уверены что хотите выгнать юнита") + " ";
	static string lng_mustSelectUpgrage = ClientSQL.GetTranslate("Нужно выбрать улучшение для") + " ";
	static string lng_selectUpgrade = ClientSQL.GetTranslate("!!! Выберите апгрейд !!!");
	static string lng_ok = ClientSQL.GetTranslate("Ок");
	protected static string lng_miss = ClientSQL.GetTranslate("Мимо");
	protected static string lng_crit = ClientSQL.GetTranslate("Крит");
	static string lng_levelUp = ClientSQL.GetTranslate("LevelUp");
	protected static string lng_upgrade = ClientSQL.GetTranslate("Улучшение");
	protected static string lng_turnBackHelp = ClientSQL.GetTranslate("Не забывай, что волшебные песочные часы могут отмотать время на шаг назад.");

	/// <summary>
	/// Read-only access to ceilRenderer, the separate renderer under the unit that slides between
	/// cells during moves and drags; OnMouseUp and Replace use it to reset the ceil's material or
	/// position.
	/// </summary>
	public Renderer ceilRender {
		get { return ceilRenderer; }
	}	// Ренерер клетки с которым взаимодействует юнит, требуется для реализации возможности перемещения юнита
	protected Renderer ceilRenderer;

	/// <summary>
	/// Share of health left. Regenerate caps life at maxLife, but damage can push life below zero,
	/// so the value can be negative; RemoveFromArrays clamps it to 0..1 before building a soul. A
	/// maxLife of 0 gives infinity or NaN from the float division rather than an exception.
	/// </summary>
	public float lifePart {
		get { return life / maxLife; }
	}
	public int attackNumber {
		get { return _attackNumber; }
		set { _attackNumber = value; }
	}
	/// <summary>
	/// Bonus added to damage in Attack. It lasts for one attack: Attack sets it back to 0 at its
	/// end even when no target was found, but the early return for a captured or paralysed unit
	/// leaves it in place.
	/// </summary>
	public float damageBuff {
		get { return _damageBuff; }
		set { _damageBuff = value; }
	}
	/// <summary>
	/// Shield that InputDamage spends before defence applies: a hit up to its size only lowers the
	/// shield, while a larger hit empties it and the rest goes through.
	/// </summary>
	public float defenceShield {
		get { return _defenceShield; }
		set { _defenceShield = value; }
	}
	public bool getIsSelect { // Выделен или нет
		get { return isSelect; }
	}
	/// <summary>
	/// Point treated as the unit's centre; virtual so a subclass can report another point. STPoint,
	/// STAllForBig, the select effect and the bullet start all read it.
	/// </summary>
	public virtual Vector3 unitCenter {
		get { return transform.position; }
	}
	/// <summary>
	/// True while a capture is in force: CaptureStart changes team but not capturedFrom, and
	/// CaptureStop and SetCommandTo make the two equal again.
	/// </summary>
	public bool isCapture {
		get { return team != capturedFrom; }
	}
	public bool isUnitSelected {
		get { return isSelect; }
	}

	//Показывает, в какую команду был захвачен юнит (None - значит не захвачен)
	protected TeamTypes capturedFrom = TeamTypes.None;
	/// <summary>
	/// Per-frame work run by Update. Moves and attack motion add ShowTransform and ShowCeilMove to
	/// this multicast delegate and StopMoving or ShowHitOnActiveTargets3 remove them; each -=
	/// removes only one matching entry, so every += needs its own -=.
	/// </summary>
	protected VoidFunction OnUpdate = Global.NoAction;

	[HideInInspector]
	public Vector3 startObjectLocalPosition; // Стартовое смещение render относительно Юнита на точку куда тыкнули
	[HideInInspector]
	public Vector3 startObjectDirection; // Стартовое направление render юнита

	//////////////Перемещение юнита/////////////
	protected List<Unit> activeTargets = new List<Unit>();
	/// <summary>
	/// Duration of one grid step. Start replaces the Global default with the length of the walk
	/// clip, so the slide in ShowMove lasts one walk cycle.
	/// </summary>
	protected float timeToMove = Global.timeToMove;
	/// <summary>
	/// Interpolation state for the ceil slide, advanced by ShowCeilMove each frame while that
	/// handler is attached.
	/// </summary>
	protected Transference ceilTrans;
	/// <summary>
	/// Interpolation state for the model: the walk after a move and both halves of an attack lunge
	/// overwrite it, and ShowTransform lerps from it.
	/// </summary>
	protected Transference renderTrans;
	//////////////////////////////////////////////

	protected Material defaultMaterial;
	protected GUIStyle damageStyle;
	/// <summary>
	/// Slot 0 is copied from defence and slot 1 from magicDefence in Awake only, so later changes
	/// to those fields do not reach InputDamage or GetMyPriorityForTarget. Both index it by the int
	/// value of a DamageTypes, so the slots follow that numbering.
	/// </summary>
	protected float[] defences;		// Защита юнита, кешированная, так как считаем несколько раз за раунд
	protected Material lastBlinkOnHit;

	/// <summary>
	/// The unit shown in the description part of the full and upgrade windows: this unit or one of
	/// upgradeTo. ButtonOkUpgradeMenu instantiates it as the replacement.
	/// </summary>
	protected Unit selectedUpgrade;		// Выбранный для улучшения юнит

	protected GUI3D.GUI3DPanel guiDescBack, guiSelectBack;
	protected List<GUI3D.GUI3DObject> guiFotoUpgrades = new List<GUI3D.GUI3DObject>();
	/// <summary>
	/// Board point, as world x and z, that attack visuals aim at. Each target selector writes it
	/// while choosing targets; the lunge, the bullet and effectAttackMain read it later at TimeLine
	/// points.
	/// </summary>
	protected Vector2 AttackEffectPosition;

	protected bool isSelect = false;
	protected Transform effectSelect;
	[HideInInspector]
	public float healthBar = 1f;

	public Texture icoUnitClass = null;
	protected GUI3D.GUI3DObject guiFoto;
	/// <summary>
	/// True from a mouse-down that took Engine control until the matching accepted mouse-up;
	/// OnMouseDrag and OnMouseUp only act while it is set.
	/// </summary>
	bool isControllMy = false;
	protected Texture rangeTex;
	protected Material mAttackArea;

	/// <summary>
	/// Turns left before a capture ends. Regenerate lowers it once per call and calls CaptureStop
	/// when it reaches 0; saving and loading go through the Get and Set pair below.
	/// </summary>
	protected int captureTurns = 0;
	/// <summary>
	/// Regenerate lowers it every call with no floor, so it goes negative once paralysis ends; Move
	/// only steps below 1 and Attack only stops above 0, so any value under 1 means free.
	/// </summary>
	protected int paralizeTurns = 0;

	/// <summary>
	/// Move routine for this turn. Player units keep AINoAction; SetCommandTo and CaptureStop take
	/// the routine for unitAI from AIFunctions for other teams, and CaptureStart swaps in
	/// AINoAction while captured.
	/// </summary>
	public AIFunction OnAIMove = AINoAction;	// Текущее действие AI юнита
	public AITypes unitAI;			// AI юнита
	public int level;				// Текущий уровень юнита
	public float experience;		// Опыт юнита
	public float ExpCoefForUnit = 1f;	// Коэффициент опыта за убийство юнита
	/// <summary>
	/// Experience needed for the next level. AddExp sets it to float.MaxValue once an upgrade is
	/// pending, which stops further level-ups on this object; the upgraded unit is a new instance
	/// with its own value.
	/// </summary>
	protected float experienceToLevelUp = 1000f;
	public float maxLife = 5;		// максимальное здоровье юнита
	public float life = 5;			// теущее здоровье юнита
	public DamageTypes damageType;	// тип атакующего урона размер
	public float damage = 2;		// Сила атакующего урона
	public float defence;			// защита от физической атаки
	public float magicDefence;		// защита от магической атаки
	public int attackCount = 1;		// Кол-во атак
	public AttackTypes attackType = AttackTypes.Point;	// Тип атаки
	public int hitRange = 1;		// дистанция атаки
	public float initiative = 5;
	/// <summary>
	/// Base score in GetMyPriorityForTarget, to which defence, lost health, range and distance
	/// terms are added.
	/// </summary>
	public float priorityForTarget = 5;	// Приоритет юнита для атакующего, чем выше тем выше шанс чтобы по нему ударили
	/// <summary>
	/// Percent chances compared with UnityEngine.Random.Range(0, 100), an int from 0 to 99, so a
	/// value of 3 succeeds on 0, 1 and 2, that is 3 times in 100. GUIDrawDescription only lists
	/// critical and dexterity when above 3.
	/// </summary>
	public float critical = 3;		// шанс критического попадания
	public float dexterity = 3;		// шанс уклонения от атаки
	/// <summary>
	/// Percent of maxLife restored by each Regenerate call: maxLife 20 with regeneration 10 heals
	/// 2, never beyond maxLife.
	/// </summary>
	public int regeneration;		// % хп на которые юнит восстанавливает свое здоровье за ход
	public Unit[] upgradeTo = new Unit[0];	// может стать одним из эти видов труппы в случае достижения таргета
	public Transform effectAttackMain;   // Эффект появляющийся при выстреле юнита в эпицентре выстрела
	public Transform effectAttack; // Эффект атаки юнита
	public Transform effectHit;    // эффект юнита получившего урон
	public Transform effectKnockout; // Эффекта при смерти
	public Transform bullet;	// Эффект несущий анимацию снаряда от постреливающего юнита
	public float hitTime = 0.3f;	// время необходимое на выполнение атаки
	public Material ceilNormal;		// Материал обычной клетки
	public Material ceilSelected;	// Материал клетки которая сейчас под курсором
	/// <summary>
	/// Each array starts with one null slot. In debug builds Awake replaces null entries with the
	/// default beep; other builds leave them as assigned.
	/// </summary>
	public AudioClip[] soundsAttack = new AudioClip[1], soundsHit = new AudioClip[1], soundsKnockout = new AudioClip[1];
	public AnimationClip aniWalk, aniWait, aniDeath, aniHit;
	public Triger KnokoutTrigger;
	public bool isUnitDesrc = true; // Есть ли описание юнита - нужно для отличия героя от юнита
	public bool isCanBuy = true;	// Нужно для отмены покупки, при больших юнитах показываем на двух меню покупки
	public DropChance dropChance;

	int _attackNumber;
	float _damageBuff;
	float _defenceShield;
	Unit lastTarget;	// Последняя цель AI юнита

	public static System.Action<Unit> OnUseConsume;

	/// <summary>
	/// Prepares the unit before Start: raises life to maxLife when lower (a higher value is kept),
	/// sets attackNumber from attackCount, caches defences, takes the "mesh" child as the model and
	/// records its rest offset and direction, loads the range texture and finds the ceil renderer.
	/// In debug builds absent icons, sounds, clips and ceil get default assets from
	/// Defaults.instance; in other builds a Ceil child is required, since the last line sets its
	/// material.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		if (maxLife > life) {
			life = maxLife;
		}
		attackNumber = attackCount;

		defences = new float[2];
		defences[0] = defence;
		defences[1] = magicDefence;

		// The model must be a direct child named "mesh"; its material becomes defaultMaterial,
		// which ResetMaterial restores after hit blinks and SetColor tints.
		objectRenderer = transform.FindChild("mesh").renderer;
		defaultMaterial = objectRenderer.material;
		startObjectLocalPosition = objectRenderer.transform.localPosition;
		startObjectDirection = objectRender.transform.forward;

		LoadRangeTexture();

		// The ceil is looked up anywhere under the unit. In debug builds, if none is found, the
		// model renderer takes its place so the unit can still be tested.
		Ceil ceil = transform.GetComponentInChildren<Ceil>();
		ceilRenderer = ceil ? ceil.renderer : null;

		if (Debug.isDebugBuild) {
			if (ceil == null) {
				print("Can't find ceil on " + unitName);
				ceilRenderer = objectRenderer;
			}
			if (isUnitDesrc && !icoUnitClass) {
				Debug.LogWarning("Нет иконки класса юнита для " + name);
				icoUnitClass = Defaults.instance.icoDefault;
			}
			for (int i = 0; i < soundsAttack.Length; i++) {
				if (soundsAttack[i] == null) {
					Debug.Log("One of " + name + "->SoundsAttack is null!!!");
					soundsAttack[i] = Defaults.instance.defaultSoundBeep;
				}
			}
			for (int i = 0; i < soundsHit.Length; i++) {
				if (soundsHit[i] == null) {
					Debug.Log("One of " + name + "->SoundsHit is null!!!");
					soundsHit[i] = Defaults.instance.defaultSoundBeep;
				}
			}
			for (int i = 0; i < soundsKnockout.Length; i++) {
				if (soundsKnockout[i] == null) {
					Debug.Log("One of " + name + "->SoundsKnockout is null!!!");
					soundsKnockout[i] = Defaults.instance.defaultSoundBeep;
				}
			}
			if (aniDeath == null || aniWalk == null || aniWait == null || aniHit == null || !objectRenderer.animation) {
				print("Ошибка!!! Не назначена анимация для " + name);
				if (!objectRenderer.animation) {
					objectRenderer.gameObject.AddComponent<Animation>();
				}
				if (!aniDeath) {
					aniDeath = Defaults.instance.aniDefault;
				}
				if (!aniWalk) {
					aniWalk = Defaults.instance.aniDefault;
				}
				if (!aniWait) {
					aniWait = Defaults.instance.aniDefault;
				}
				if (!aniHit) {
					aniHit = Defaults.instance.aniDefault;
				}
			}
		}
		// Starts the ceil in its normal material; OnMouseDown swaps in the drag shadow and
		// OnMouseUp puts this one back.
		ceilRenderer.material = ceilNormal;
	}
	/// <summary>
	/// Loads the range picture shown in the info windows from a path built from hitRange,
	/// attackType and damage type: hitRange 1, AttackTypes.Point and magic damage give
	/// "Textures/Range_1_Point_Magic". Large units always use Range_Hidden. For described units an
	/// absent picture falls back to Range_Hidden, then to the default texture. It also picks the
	/// damage bar style and rebuilds the attack-area material, which is why CreateUpgradeFotos
	/// calls it on upgrade prefabs before their details are drawn.
	/// </summary>
	protected virtual void LoadRangeTexture() {
		if (this is BigUnit) {
			rangeTex = Resources.Load("Textures/Range_Hidden") as Texture;
		} else {
			rangeTex = Resources.Load("Textures/Range_" + hitRange + "_" + attackType + (damageType == DamageTypes.Magic ? "_Magic" : string.Empty)) as Texture;
		}
		if (isUnitDesrc && !rangeTex) {
			Debug.LogWarning("Не загружена текстура атаки Textures/Range_" + hitRange + "_" + attackType + (damageType == DamageTypes.Magic ? "_Magic" : string.Empty));
			rangeTex = Resources.Load("Textures/Range_Hidden") as Texture;
			if (!rangeTex) {
				rangeTex = Defaults.instance.texDefault;
			}
		}
		damageStyle = damageType == DamageTypes.Magic ? Defaults.instance.gameSkin.GetStyle("ProgressBlue") : Defaults.instance.gameSkin.GetStyle("ProgressRed");

		UpdateAttackAreaMaterial();
	}
	/// <summary>
	/// Builds a fresh alpha-blended material for the board highlight from the AttackArea texture
	/// and a tint: purple for described units whose class icon is named "class_buffer", blue for
	/// described magic units, dark red otherwise. For described units icoUnitClass must not be
	/// null, since its name is read.
	/// </summary>
	protected void UpdateAttackAreaMaterial() {
		mAttackArea = new Material(Shader.Find("Particles/Alpha Blended"));
		Texture texArea = Resources.Load("Textures/AttackArea_" + hitRange + "_" + AttackAreaTex[attackType], typeof(Texture)) as Texture;
		if (!texArea) {
			Debug.LogWarning("Не загружена текстура подсветки зоны атаки Textures/AttackArea_" + hitRange + "_" + AttackAreaTex[attackType]);
		}
		mAttackArea.SetTexture("_MainTex", texArea);
		Color color = new Color(0.5f, 0.2f, 0.2f, AttackAreaAlpha);
		if (isUnitDesrc && icoUnitClass.name == "class_buffer") {
			color = new Color(0.4f, 0.1f, 0.4f, AttackAreaAlpha);
		} else if (isUnitDesrc && damageType == DamageTypes.Magic) {
			color = new Color(0.2f, 0.4f, 1f, AttackAreaAlpha);
		}
		mAttackArea.SetColor("_TintColor", color);
	}

	/// <summary>
	/// Restores team state after creation or loading. A saved capture shows as team differing from
	/// a non-None capturedFrom: a player unit held by Enemy1 is saved with team Enemy1 and
	/// capturedFrom Player. SetCommandTo(capturedFrom) first sets up the owner side (player list,
	/// AI routine, facing), then CaptureUpdateAfterLoad switches team back to the captor and adds
	/// the capture effect.
	/// </summary>
	protected override void Start() {
		// При сохранении мы запоминаем актуальную команду, а при старте чиним все что нужно
		if (team != capturedFrom && capturedFrom != TeamTypes.None) { // Значит был захвачен
			TeamTypes captureTeam = team;
			SetCommandTo(capturedFrom);
			CaptureUpdateAfterLoad(captureTeam);
		} else {
			SetCommandTo(team);
		}
		// Clips are registered under fixed names that the rest of the class plays by name. The
		// dodge clip goes on layer 2 so it plays over the idle loop, and idle starts at a random
		// phase so neighbouring units do not move in step.
		objectRenderer.animation.playAutomatically = false;
		objectRenderer.animation.AddClip(aniDeath, "aniDeath");
		objectRenderer.animation.AddClip(aniWalk, "aniWalk");
		objectRenderer.animation.AddClip(aniWait, "aniWait");
		objectRenderer.animation.AddClip(aniHit, "aniHit");
		objectRenderer.animation.AddClip(Global.activeObj.aniAvoid, "aniAvoid");
		objectRenderer.animation["aniAvoid"].layer = 2;
		objectRenderer.animation["aniWait"].normalizedTime = UnityEngine.Random.value;
		objectRenderer.animation.Play("aniWait");

		AnimationState walk = objectRenderer.animation["aniWalk"];
		// Grid steps take as long as one walk clip.
		timeToMove = walk.length;

		// A drop chance of 0 means the unit takes the level's chance from Engine.activeObject;
		// items listed on the unit are normalised once here before DiceItem reads them.
		if (dropChance.chance == 0) {
			dropChance.chance = Engine.activeObject.dropChance.chance;
		}

		if (dropChance.dropItems != null && dropChance.dropItems.Length > 0) {
			dropChance.Normalize();
		}
		base.Start();

		// Only units inside Engine.activeRect join Engine.activeUnits; the rest are deactivated,
		// which also makes CheckTargetCommand reject them, since it tests activeSelf.
		if (Engine.activeRect.Contains(new Vector2(x, z))) {
			Engine.activeUnits.Add(this);
		} else {
			gameObject.SetActive(false);
		}
	}
	protected virtual void OnEnable() {
		UpdateLifeColor();
	}
	/// <summary>
	/// Editor defaults for a new component: an Enemy1 unit that is not captured.
	/// </summary>
	protected override void Reset() {
		base.Reset();
		team = TeamTypes.Enemy1;
		capturedFrom = TeamTypes.None;
	}

	protected override void OnDrawGizmos() {
	}

	protected virtual void Update() {
		OnUpdate();
	}
	/// <summary>
	/// Advances the model interpolation by this frame's time and places the model between the start
	/// and end offsets; ShowCeilMove does the same for the ceil.
	/// </summary>
	protected void ShowTransform() {
		renderTrans.delta += Time.deltaTime;
		objectRenderer.transform.localPosition = Vector3.Lerp(renderTrans.startPos, renderTrans.endPos, renderTrans.timePart);
	}
	protected void ShowCeilMove() {
		ceilTrans.delta += Time.deltaTime;
		ceilRenderer.transform.localPosition = Vector3.Lerp(ceilTrans.startPos, ceilTrans.endPos, ceilTrans.timePart);
	}

	#region DescrU3D
	/// <summary>
	/// Plays the pick-up sound, then branches. Units without a description use the Tile panel and,
	/// when selected, destroy a child named SelectedUnitEffect under object3D. Described units go
	/// to the full window when one is already open; otherwise the short panel is set up: old
	/// descriptions removed, GUIDrawDescription attached to OnGui, this unit recorded as the active
	/// description, a 3D panel created and the attack area laid on the board.
	/// </summary>
	public override void ShowDescription() {
		SoundMaster.PlayUISound(Defaults.instance.soundUnitTake);
		if (!isUnitDesrc) {
			base.ShowDescription();
			if (isSelect) {
				Transform foundTransform = object3D.transform.FindChild("SelectedUnitEffect");
				if (foundTransform) {
					Destroy(foundTransform.gameObject);
				}
			}
		} else {
			if (ActiveDescrUnit) {
				ButtonFullDesc();
			} else {//установка 3д информации
				DescrMonoBeh.RemoveDescription(true);

				OnGui += GUIDrawDescription;
				DescrMonoBeh.activeDescriptionObj = this;
				panel3D = new GUI3D.GUI3DPanel(Defaults.instance.GUI3DBox, DescrMonoBeh.panelPos, DescrMonoBeh.gui3DInfoDistance);
				ShowAttackArea();
			}
		}
	}
	/// <summary>
	/// Lays the shared attackAreaCube over the unit, just above the board, with hitRange * 2 + 1
	/// cells on each side, so hitRange 2 covers 5 by 5. Player and friend units rotate it opposite
	/// to other teams, so directional textures such as fwdPoint face the other way for them.
	/// </summary>
	public virtual void ShowAttackArea() {
		Transform t = Global.activeObj.attackAreaCube;
		t.localScale = new Vector3(hitRange * 2 + 1, 1, hitRange * 2 + 1);
		t.position = transform.position + new Vector3(0, 0.03f, 0);
		t.renderer.enabled = true;
		t.renderer.material = mAttackArea;
		if ((team & (TeamTypes.Player | TeamTypes.Friend)) > 0) {
			t.rotation = Quaternion.LookRotation(-Vector3.forward);
		} else {
			t.rotation = Quaternion.LookRotation(Vector3.forward);
		}
	}
	/// <summary>
	/// Closes whichever description is showing. With a full window open, that window is closed and
	/// the short panel reopens only when isHideGUI is false, since the flag is passed on negated.
	/// </summary>
	protected override void HideDescription(bool isHideGUI) {
		if (!isUnitDesrc) {
			base.HideDescription(isHideGUI);
		} else if (ActiveDescrUnit) {
			ActiveDescrUnit.ButtonCloseFullDesc(isHideGUI ? false : true);
		} else {
			base.HideDescription(isHideGUI);
		}
	}
	/// <summary>
	/// Draws the short panel each GUI frame for described units: it keeps the 3D panel at the
	/// current panel position, draws the stat block and a plus button, or joystick press, that
	/// opens the full window.
	/// </summary>
	protected override void GUIDrawDescription() {
		if (!isUnitDesrc) {
			base.GUIDrawDescription();
		} else {
			GUI.skin = Global.activeObj.gameSkin;
			GUI.depth = 6;
			panel3D.position = DescrMonoBeh.panelPos;
			Joystick.SetBox(DescrMonoBeh.descBoxPos);
			GUIDrawDescription(DescrMonoBeh.descBoxPos);
			Rect doBut = new Rect(DescrMonoBeh.descBoxPos.x + 267, DescrMonoBeh.descBoxPos.y + 195, 40, 40);
			GUI.SetNextControlName("infoFull");
			if (GUI.Button(doBut, string.Empty, GUI.skin.GetStyle("Plus")) || Joystick.IsButton(doBut, "infoFull")) {
				ButtonFullDesc();
			}

			DescrMonoBeh.GUIDrawPin();
			GUIDrawDesc(lng_desc);
		}
	}
	/// <summary>
	/// Draws the stat block used by the short panel and both large windows, laid out from posRect.
	/// Each bar has progMinWidth plus a part scaled by the stat: with posRect width 330 the bar is
	/// 180 wide with 150 scalable, so a unit at the level's maximum life and at half health draws
	/// the frame 180 wide and the fill 180 - 150 * 0.5 = 105 wide.
	/// </summary>
	protected void GUIDrawDescription(Rect posRect) {
		GUI.Label(posRect, lng_name, GUI.skin.GetStyle("UnitName"));
		TextEditor.GUIDrawButton(posRect, unitName, TranslateTypes.Description, LoadTranslates);
		GUI.DrawTexture(new Rect(posRect.x, posRect.y + 10, 48, 48), icoUnitClass);
		GUI.Label(new Rect(posRect.x + 274, posRect.y + 11, 45, 45), level.ToString(), GUI.skin.GetStyle("LevelStar"));

		GUIStyle progBack = GUI.skin.GetStyle("ExpProgress");
		Rect prog = new Rect(posRect.x + 32, posRect.y + 58, 256, 2);
		GUI.DrawTexture(prog, progBack.normal.background); // Рисуем фон прогресса
		// Experience fill is the progress within the current level: 250 of 1000 fills a quarter of
		// the 256-pixel bar. Once an upgrade is pending, experienceToLevelUp is float.MaxValue and
		// the fill is close to empty.
		prog.width *= (experience % experienceToLevelUp) / experienceToLevelUp;
		GUI.DrawTexture(prog, progBack.onNormal.background);

		prog = new Rect(posRect.x + 120, posRect.y + 74, posRect.width - 150, 16);
		float progWidth = prog.width - progMinWidth;
		// Frame length shows maxLife against the level's maximum from LevelUpSettings, capped at
		// full width; the fill then loses the share of health already lost, with negative life
		// treated as 0.
		prog.width = progMinWidth + progWidth * Mathf.Min(maxLife / LevelUpSettings.GetMaxLife(level), 1f);
		GUI.Box(prog, string.Empty, GUI.skin.GetStyle("ProgressEmptyGreen"));
		prog.width -= (prog.width - progMinWidth) * (1f - Mathf.Max(life / maxLife, 0));
		GUI.Box(prog, Mathf.CeilToInt(Mathf.Max(life, 0)).ToString(), GUI.skin.GetStyle("ProgressGreen"));
		prog.y += 24;
		prog.width = progMinWidth + progWidth * damage / LevelUpSettings.GetMaxDamage(level);
		GUI.Box(prog, ((int)damage).ToString(), damageStyle);

		prog.y += 24;
		// Only one defence bar is drawn: physical in red when it is at least the magic value, grey
		// at minimum width when that value is 0 or below, otherwise magic in blue. Values are
		// percents, so 40 fills 40% of the scalable width.
		if (defence >= magicDefence) {
			if (defence > 0) {
				prog.width = progMinWidth + progWidth * defence * 0.01f;
				GUI.Box(prog, defence.ToString() + "%", GUI.skin.GetStyle("ProgressRed"));
			} else {
				prog.width = progMinWidth;
				GUI.Box(prog, defence.ToString() + "%", GUI.skin.GetStyle("ProgressGrey"));
			}
		} else {
			prog.width = progMinWidth + progWidth * magicDefence * 0.01f;
			GUI.Box(prog, magicDefence.ToString() + "%", GUI.skin.GetStyle("ProgressBlue"));
		}

		prog.y += 24;
		// Initiative is capped at 100 for the bar width but printed in full.
		prog.width = progMinWidth + progWidth * Mathf.Min(initiative, 100) * 0.01f;
		GUI.Box(prog, initiative.ToString(), GUI.skin.GetStyle("ProgressGrey"));

		Rect paramsRect = posRect;
		paramsRect.y += 76;
		paramsRect.x += 32;
		GUI.Label(paramsRect, GetParamsText(), GUI.skin.GetStyle("UnitParamsLeft"));
		paramsRect.x += 90;
		paramsRect = posRect;
		paramsRect.y += 178;
		// Optional lines follow, each 20 pixels below the last, and only when a value goes beyond
		// its default: regeneration above 0, critical and dexterity above 3, more than one attack,
		// and the temporary buff and shield above 0.
		if (regeneration > 0) {
			GUI.Label(paramsRect, "+ " + regeneration + "% " + lng_regeneration, GUI.skin.GetStyle("UnitAbility"));
			paramsRect.y += 20;
		}
		if (critical > 3) {
			GUI.Label(paramsRect, "+ " + critical + "% " + lng_critical, GUI.skin.GetStyle("UnitAbility"));
			paramsRect.y += 20;
		}
		if (dexterity > 3) {
			GUI.Label(paramsRect, "+ " + dexterity + "% " + lng_dexterity, GUI.skin.GetStyle("UnitAbility"));
			paramsRect.y += 20;
		}
		if (attackCount > 1) {
			GUI.Label(paramsRect, lng_attackX + attackCount, GUI.skin.GetStyle("UnitAbility"));
			paramsRect.y += 20;
		}
		if (_damageBuff > 0) {
			GUI.Label(paramsRect, "+ " + (int)_damageBuff + " " + lng_damageBuff, GUI.skin.GetStyle("TemporalAbility"));
			paramsRect.y += 20;
		}
		if (_defenceShield > 0) {
			GUI.Label(paramsRect, "+ " + (int)_defenceShield + " " + lng_defenceShield, GUI.skin.GetStyle("TemporalAbility"));
			paramsRect.y += 20;
		}
	}
	/// <summary>
	/// Draws the full information window each GUI frame. On screens shorter than 600 pixels the GUI
	/// matrix is scaled about the centre, so a 480-pixel screen uses 0.8, and the 3D backdrop is
	/// resized to match. The close button returns before anything else is drawn. The rest shows
	/// selectedUpgrade's stats, range picture and text and, for units other than large ones, a hire
	/// or fire button that asks MenuConfirm first; cancelling reopens this window.
	/// </summary>
	protected virtual void GUIDrawDescriptionFull() {
		GUI.skin = Global.activeObj.gameSkin;
		GUI.depth = 4;
		if (Screen.height < 600) {
			float scale = Screen.height / 600f;
			GUIUtility.ScaleAroundPivot(new Vector2(scale, scale), new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
			guiDescBack.position = new Rect((Screen.width - 830 * scale) * 0.5f, (Screen.height - 600 * scale) * 0.5f, 830 * scale, 630 * scale);
		}

		Rect mainRect = new Rect((Screen.width - 800) * 0.5f, (Screen.height - 600) * 0.5f, 800, 600);
		Rect nameWindow = mainRect;
		nameWindow.y -= 5;
		MenuGame.GUIDrawWindowName(lng_information, nameWindow);
		GUI.SetNextControlName("infoClose");
		Rect closeButton = new Rect(mainRect.xMax - 60, mainRect.y + 20, 40, 40);
		if (GUI.Button(closeButton, string.Empty, GUI.skin.GetStyle("Close")) || Joystick.IsButton(closeButton, "infoClose")) {
			SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
			ButtonCloseFullDesc(true);
			return;
		}

		Rect pos;
		pos = DescrMonoBeh.descBoxPos;
		pos.x = mainRect.x + 410;
		pos.y = mainRect.y + 115;
		selectedUpgrade.GUIDrawDescription(pos);			// Описание юнита или его улучшения при выборе

		pos.y = mainRect.y + 400;
		GUI.Label(pos, lng_attackRange); // Область атаки

		Texture tex = selectedUpgrade.rangeTex;
		GUI.DrawTexture(new Rect(mainRect.x + 570 - tex.width * 0.5f, mainRect.y + 485 - tex.height * 0.5f, tex.width, tex.height), tex);
		// Дополнительные параметры юнита
		pos = new Rect(mainRect.x + 60, mainRect.y + 400, 330, 500);
		GUI.Label(pos, lng_info);
		pos.x += 10;
		pos.y += 42;
		GUI.Label(pos, selectedUpgrade.lng_desc, GUI.skin.GetStyle("UnitParamsLeft"));

		//Кнопка Нанять/Продать юнита
		if (!(this is BigUnit)) {
			pos = new Rect(mainRect.x + 20, mainRect.y + 20, 126, 40);
			// Hire and fire need isCanBuy and free Engine control; hiring also needs the first
			// soul in Engine.activeSouls, which RemoveFromArrays keeps as the one with the
			// smallest regenForwardPos, to be no later than Engine.forwardTurnNumber.
			GUI.enabled = isCanBuy && Engine.IsControllIsFree();
			if (team != TeamTypes.Player) {
				if (Engine.activeSouls.Count == 0 || Engine.activeSouls[0].regenForwardPos > Engine.forwardTurnNumber) {
					GUI.enabled = false;
				}
				GUI.SetNextControlName("infoHire");
				if (GUI.Button(pos, lng_hire, GUI.skin.GetStyle("ButtonGreen")) || Joystick.IsButton(pos, "infoHire")) {
					SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
					MenuConfirm.Create(lng_hireMessage + lng_name + "?", lng_hire, gameObject, GUI.depth - 1, ButtonHireUnit, ButtonFullDesc);
				}
				GUI.enabled = true;
			} else {
				GUI.SetNextControlName("infoHire");
				if (GUI.Button(pos, lng_sell, GUI.skin.GetStyle("ButtonRed")) || Joystick.IsButton(pos, "infoHire")) {
					SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
					MenuConfirm.Create(lng_fireMessage + lng_name + "?", lng_sell, gameObject, GUI.depth - 1, ButtonFireUnit, ButtonFullDesc);
				}
			}
			GUI.enabled = true;
		}
	}
	/// <summary>
	/// Draws the upgrade window each GUI frame, with the same small-screen scaling as the full
	/// window. The unit's own picture and each upgrade picture are buttons that set
	/// selectedUpgrade, move the highlight and call SelectAbility with the picture's name, or "-1"
	/// for the unit itself. The close button only shows a reminder, so the window stays until Ok is
	/// pressed.
	/// </summary>
	protected virtual void GUIDrawSelectUpgrade() {
		GUI.skin = Global.activeObj.gameSkin;
		GUI.depth = 4;
		if (Screen.height < 600) {
			float scale = Screen.height / 600f;
			GUIUtility.ScaleAroundPivot(new Vector2(scale, scale), new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
			guiDescBack.position = new Rect((Screen.width - 830 * scale) * 0.5f, (Screen.height - 600 * scale) * 0.5f, 830 * scale, 630 * scale);
		}

		Rect mainRect = new Rect((Screen.width - 800) * 0.5f, (Screen.height - 600) * 0.5f, 800, 600);
		Rect nameWindow = mainRect;
		nameWindow.y -= 5;
		MenuGame.GUIDrawWindowName(lng_selectUpgrade, nameWindow);
		Rect closeButton = new Rect(mainRect.xMax - 60, mainRect.y + 20, 40, 40);
		GUI.SetNextControlName("upgradeClose");
		if (GUI.Button(closeButton, string.Empty, GUI.skin.GetStyle("Close")) || Joystick.IsButton(closeButton, "upgradeClose")) {
			// Доп. проверки при улучшении юнита
			ButtonCloseUpgradeMenu();
		}

		Rect pos;
		pos = DescrMonoBeh.descBoxPos; // Описание юнита или его улучшения при выборе
		pos.x = mainRect.x + 400;
		pos.y = mainRect.y + 255;
		selectedUpgrade.GUIDrawDescription(pos);

		Texture tex = selectedUpgrade.rangeTex;
		GUI.DrawTexture(new Rect(mainRect.x + 230 - tex.width * 0.5f, mainRect.y + 363 - tex.height * 0.5f, tex.width, tex.height), tex);

		// Дополнительные параметры юнита
		pos = new Rect(mainRect.x + 70, mainRect.y + 433, 330, 500);
		GUI.Label(pos, selectedUpgrade.lng_desc, GUI.skin.GetStyle("UnitParamsLeft"));

		//Выбор улучшения юнита
		GUI.SetNextControlName("upgradeFrom");
		// Choosing the unit itself keeps its class; the highlight is shifted by unitFotoBackShift
		// to undo the shift given to a short model's picture.
		if (GUI.Button(guiFoto.position, string.Empty, GUI.skin.scrollView) || Joystick.IsButton(guiFoto.position, "upgradeFrom")) {
			SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
			selectedUpgrade = this;
			pos = GUIGetSelectBackPos(guiFoto.position);
			pos.y += unitFotoBackShift;
			guiSelectBack.position = pos;
			// Действия для апгрейда  абилки
			SelectAbility("-1");
		}

		// Стрелки показывающие возможности улучшения
		if (!(this is Hero)) {
			// The arrow sits in the second slot of the row, one picture width after the unit's
			// own; hero windows have no arrow.
			pos = new Rect(mainRect.x + (800 - upgradeFotoSize * (upgradeTo.Length + 2)) * 0.5f + upgradeFotoSize, mainRect.y + 110, upgradeFotoSize, upgradeFotoSize);
			GUI.DrawTexture(pos, Global.activeObj.texUpgradeArrow);
		}
		// Picture i is taken to be upgradeTo[i], which holds when every upgrade prefab has a
		// "mesh" child, since CreateUpgradeFotos adds no picture for one without.
		if (upgradeTo != null && upgradeTo.Length > 0) {
			for (int i = 0; i < guiFotoUpgrades.Count; i++) {
				GUI.SetNextControlName("upgrade" + i);
				if (GUI.Button(guiFotoUpgrades[i].position, string.Empty, GUI.skin.scrollView) || Joystick.IsButton(guiFotoUpgrades[i].position, "upgrade" + i)) {
					SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
					selectedUpgrade = upgradeTo[i];
					SelectAbility(guiFotoUpgrades[i].transform.name);
					pos = GUIGetSelectBackPos(guiFotoUpgrades[i].position);
					pos.y += upgradeFotoBackShift;
					guiSelectBack.position = pos;
				}
			}
		}

		// Подтверждение улучшения
		GUI.enabled = selectedUpgrade != this || Hero.activeHero.selectedAbilityNumber > -1;
		pos = new Rect(mainRect.x + 500, mainRect.y + 500, 120, 40);
		GUI.SetNextControlName("upgradeOk");
		if (GUI.Button(pos, lng_ok, GUI.skin.GetStyle("ButtonGreen")) || Joystick.IsButton(pos, "upgradeOk")) {
			SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
			ButtonOkUpgradeMenu(true);
		}
		GUI.enabled = true;

		Global.SetCursor(Global.activeObj.curArrow);
	}
	/// <summary>
	/// Grows a rect by 25 pixels on every side for the highlight behind a picture: (100, 50, 128,
	/// 128) becomes (75, 25, 178, 178).
	/// </summary>
	public static Rect GUIGetSelectBackPos(Rect pos) {
		return new Rect(pos.x - 25, pos.y - 25, pos.width + 50, pos.height + 50);
	}

	/// <summary>
	/// Opens the full information window; units without a description show their short panel
	/// instead. It clears other descriptions, hides the main GUI, records this unit as
	/// ActiveDescrUnit and attaches GUIDrawDescriptionFull. The 3D parts are a backdrop panel, a
	/// highlight panel, and a copy of the model carrying an unlit copy of its ceil and a Rotator
	/// with rotSpeed 45.
	/// </summary>
	protected virtual void ButtonFullDesc() {
		if (!isUnitDesrc) {
			ShowDescription();
			return;
		}
		SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);

		DescrMonoBeh.RemoveDescription(true);
		Engine.isShowGUI = false;
		ActiveDescrUnit = this;
		DescrMonoBeh.activeDescriptionObj = this;

		OnGui += GUIDrawDescriptionFull;
		selectedUpgrade = this;
		Vector2 center = new Vector2(Screen.width * 0.5f - 400, Screen.height * 0.5f - 300);
		Rect pos = new Rect(center.x - 15, center.y, 830, 630); // 730x510 окно 3Д

		guiDescBack = new GUI3D.GUI3DPanel(Defaults.instance.GUI3DWindow, pos, DescrMonoBeh.gui3DInfoDistance);
		//Модель юнита
		pos = new Rect(center.x + 120, center.y + 150, 200, 200);
		guiSelectBack = new GUI3D.GUI3DPanel(GUIGetSelectBackPos(pos), DescrMonoBeh.gui3DInfoDistance * 0.9f, Global.activeObj.normal3DBack);
		// Models shorter than one unit are raised in the frame: a bounds height of 0.6 gives
		// extraHight 0.4, which moves the 200-pixel picture up by 0.4 * 0.5 * 200 = 40 pixels, and
		// the tilt below grows by 14 degrees per unit of it.
		float extraHight = Mathf.Max(0, 1 - objectRenderer.bounds.size.y);
		pos.y -= extraHight * 0.5f * pos.height;
		guiFoto = new GUI3D.GUI3DObject(objectRenderer.transform, pos, GUI3D.AlignmentTypes.LowerCenter, DescrMonoBeh.gui3DInfoDistance * 0.8f);
		guiFoto.transform.renderer.material.color = Color.white;
		//Destroy() выдает NullReferenceException если выбран юнит или юнит с апгрейдом
		if (isSelect) {
			Transform foundTransform = guiFoto.transform.FindChild("SelectedUnitEffect");
			if (foundTransform) {
				Destroy(foundTransform.gameObject);
			}
		}
		guiFoto.transform.animation.Stop();
		guiFoto.transform.localRotation = objectRenderer.transform.localRotation;
		// Под юнитом клетка
		Transform ceil = Instantiate(ceilRenderer.transform) as Transform;
		ceil.name = "ceil";
		ceil.parent = guiFoto.transform;
		ceil.renderer.material.shader = Shader.Find("Unlit/Transparent");
		ceil.localPosition = Vector3.zero;
		ceil.localScale = Vector3.one;
		ceil.localRotation = Quaternion.LookRotation(guiFoto.transform.InverseTransformDirection(guiFoto.transform.parent.TransformDirection(Vector3.forward)), guiFoto.transform.InverseTransformDirection(Vector3.up));
		Rotator rot = guiFoto.transform.gameObject.AddComponent<Rotator>();
		rot.rotSpeed = 45;
		rot.axis = rot.transform.InverseTransformDirection(rot.transform.parent.TransformDirection(Vector3.up));
		guiFoto.transform.Rotate(new Vector3(1, 0, -0.1f), -10 - 14 * extraHight, Space.World);
		guiFoto.transform.Rotate(new Vector3(0, 0, 1), -30, Space.Self);
	}

	/// <summary>
	/// Closes the window without reopening the short panel, then passes this unit's name and level
	/// to Consumes.UseSoulSelectCeil.
	/// </summary>
	public void ButtonHireUnit() {
		ButtonCloseFullDesc(false);
		Consumes.UseSoulSelectCeil(this.name, level);
	}
	public void ButtonTryFireUnit() {
		if (team == TeamTypes.Player && !(this is Hero)) {
			SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
			MenuConfirm.Create(lng_fireMessage + lng_name + "?", lng_sell, gameObject, 3, ButtonFireUnit, () => { });
		}
	}
	/// <summary>
	/// Removes this unit from the game: closes its descriptions, leaves the board through
	/// RemoveFromArrays(true) so a soul can be stored, plays the soul effect and refreshes consumes
	/// 0.4 s later while Engine.activeSouls has room, and destroys the object.
	/// </summary>
	void ButtonFireUnit() {
		DescrMonoBeh.RemoveDescription(true);
		if (DescrMonoBeh.activeDescriptionObj == this) {
			ButtonCloseFullDesc(false);
		}
		print("Fire unit " + lng_name);
		RemoveFromArrays(true);
		// The refresh coroutine runs on Engine.activeObject because this object is destroyed right
		// after, and Unity stops the coroutines of destroyed objects.
		if (team == TeamTypes.Player && isUnitDesrc && Engine.activeSouls.Count < Engine.activeObject.maxUnitsCount) {
			Instantiate(Global.activeObj.effectSoulMove, transform.position, Global.activeObj.effectSoulMove.rotation);
			Engine.activeObject.StartCoroutine(ApdateConsumesAfter(0.4f));
		}
		Destroy(gameObject);
	}
	/// <summary>
	/// Tears down the full window: detaches the GUI handler, destroys the 3D backdrop, the model
	/// copy, the highlight and any upgrade pictures, and clears ActiveDescrUnit. With
	/// isShowShotDesc true and the description pinned, the short panel opens again. The main GUI is
	/// shown in every case.
	/// </summary>
	protected virtual void ButtonCloseFullDesc(bool isShowShotDesc) {
		OnGui -= GUIDrawDescriptionFull;
		DescrMonoBeh.activeDescriptionObj = null;
		if (guiDescBack != null) {
			guiDescBack.Destroy();
			guiDescBack = null;
		}
		if (guiFoto != null) {
			guiFoto.Destroy();
			guiFoto = null;
		}
		if (guiSelectBack != null) {
			guiSelectBack.Destroy();
		}
		for (int i = guiFotoUpgrades.Count - 1; i > -1; i--) {
			guiFotoUpgrades[i].Destroy();
		}
		guiFotoUpgrades.Clear();
		ActiveDescrUnit = null;
		if (DescrMonoBeh.isDescPin && isShowShotDesc) {
			ShowDescription();
		}
		SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
		Engine.isShowGUI = true;
	}
	/// <summary>
	/// Opens the upgrade window; AddExp queues it through Engine.onTurnEnd. It takes Engine
	/// control, hides the main GUI and closes any full window, then lays out a row of the unit's
	/// picture, the arrow and one picture per upgrade, centred in the 800-pixel window. A unit
	/// without upgrades only logs a warning.
	/// </summary>
	protected void ShowUpgradeMenu() {
		if (upgradeTo != null && upgradeTo.Length > 0) {
			Engine.GetControll();
			Engine.isShowGUI = false;
			DescrMonoBeh.RemoveDescription(true);
			if (ActiveDescrUnit) {
				if (ActiveDescrUnit != this) {
					ActiveDescrUnit.ButtonCloseFullDesc(false);
				} else {
					ButtonCloseFullDesc(false);
				}
			}
			activeUpgradeUnit = this;
			OnGui += GUIDrawSelectUpgrade;

			Vector2 center = new Vector2(Screen.width * 0.5f - 400, Screen.height * 0.5f - 300);
			Rect pos = new Rect(center.x - 15, center.y, 830, 630); // 730x510 окно 3Д
			guiDescBack = new GUI3D.GUI3DPanel(Defaults.instance.GUI3DWindow, pos, DescrMonoBeh.gui3DInfoDistance);


			// За юнитом подсвека
			float startPlayerInfoX = center.x + (800 - upgradeFotoSize * (upgradeTo.Length + 2)) * 0.5f;
			pos = new Rect(startPlayerInfoX, center.y + 110, upgradeFotoSize, upgradeFotoSize);
			selectedUpgrade = this;
			guiSelectBack = new GUI3D.GUI3DPanel(GUIGetSelectBackPos(pos), DescrMonoBeh.gui3DInfoDistance * 0.9f, Global.activeObj.select3DBack);

			// Модель юнита
			float extraHight = Mathf.Max(0, 1 - objectRenderer.bounds.size.y);
			// Short models are shifted by half of their height shortfall times the picture size,
			// and the amount is kept so the highlight can be shifted back when the unit's own
			// picture is clicked.
			unitFotoBackShift = extraHight * 0.5f * pos.height;
			pos.y -= unitFotoBackShift;
			guiFoto = new GUI3D.GUI3DObject(objectRenderer.transform, pos, GUI3D.AlignmentTypes.LowerCenter, DescrMonoBeh.gui3DInfoDistance * 0.8f);
			guiFoto.transform.localRotation = Quaternion.LookRotation(startObjectDirection);
			//Destroy() выдает NullReferenceException если выбран юнит или юнит с апгрейдом
			if (isSelect) {
				Transform foundTransform = guiFoto.transform.FindChild("SelectedUnitEffect");
				if (foundTransform) {
					Destroy(foundTransform.gameObject);
				}
			}
			// Под юнитом клетка
			Transform ceil = Instantiate(ceilRenderer.transform) as Transform;
			ceil.parent = guiFoto.transform;
			ceil.localPosition = Vector3.zero;
			ceil.localScale = Vector3.one;
			ceil.localRotation = Quaternion.LookRotation(new Vector3(0, -1, 0));
			guiFoto.transform.Rotate(new Vector3(1, 2, 1.6f), -14 - 7 * extraHight, Space.World);
			// Создание иконок улучшений для юнита

			CreateUpgradeFotos();
			DescrMonoBeh.RemoveDescription();
		} else {
			Debug.LogWarning("Ошибка!!! Попытка показать меню улучшений для юнита без вариантов улучшения");
		}
	}
	/// <summary>
	/// Создание фотий для апгрейдов выбранного юнита
	/// </summary>
	protected virtual void CreateUpgradeFotos() {
		// Builds one rotating-model picture per upgrade prefab, starting in the third slot after
		// the unit and the arrow: with two upgrades the row starts at window x 144, so the
		// pictures land at 400 and 528. A prefab without a "mesh" child gets no picture but still
		// takes a slot.
		Vector2 center = new Vector2(Screen.width * 0.5f - 400, Screen.height * 0.5f - 300);
		float startPlayerInfoX = center.x + (800 - upgradeFotoSize * (upgradeTo.Length + 2)) * 0.5f;
		Rect pos = new Rect(startPlayerInfoX + 2 * upgradeFotoSize, center.y + 110, upgradeFotoSize, upgradeFotoSize);

		GUI3D.GUI3DObject guiObj;
		Transform etalonT;
		float extraHight;
		foreach (Unit u in upgradeTo) {
			etalonT = u.transform.FindChild("mesh");
			if (etalonT) {
				extraHight = Mathf.Max(0, 1 - etalonT.renderer.bounds.size.y);
				// The picture is shifted for short models and y is restored after it, so each
				// upgrade starts from the same row.
				upgradeFotoBackShift = extraHight * 0.5f * pos.height;
				pos.y -= upgradeFotoBackShift;
				guiObj = new GUI3D.GUI3DObject(etalonT, pos, GUI3D.AlignmentTypes.LowerCenter, DescrMonoBeh.gui3DInfoDistance * 0.8f);
				// Под юнитом клетка
				etalonT = Instantiate(ceilRenderer.transform) as Transform;
				etalonT.parent = guiObj.transform;
				etalonT.localPosition = Vector3.zero;
				etalonT.localScale = Vector3.one;
				etalonT.localRotation = Quaternion.LookRotation(new Vector3(0, -1, 0));
				guiObj.transform.Rotate(new Vector3(1, 1, 0.8f), -14 - 7 * extraHight, Space.World);

				guiFotoUpgrades.Add(guiObj);
				pos.y += extraHight * 0.5f * pos.height;
			}
			pos.x += upgradeFotoSize;
			if (!u.icoUnitClass) {
				u.icoUnitClass = Defaults.instance.icoDefault;
			}
			// Icon, range texture and translations of each upgrade are prepared here so
			// GUIDrawDescription can draw it once picked.
			u.LoadRangeTexture();
			u.LoadTranslates();
		}
	}
	/// <summary>
	/// Answers the close button with a reminder naming this unit; nothing is closed, so a pending
	/// upgrade cannot be left from here.
	/// </summary>
	public void ButtonCloseUpgradeMenu() {
		SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
		MenuInfo.Create(lng_mustSelectUpgrage + lng_name + "!", gameObject, 3, () => { });
	}
	/// <summary>
	/// Replaces this unit by the chosen class: removes it from the board without a soul, destroys
	/// it after the 1.45 s upgrade effect and instantiates selectedUpgrade in the same place as a
	/// player unit. Only experience is copied across; the new unit's other stats come from the
	/// prefab. The window pieces are destroyed and the new unit's FreeAfterFrame releases control.
	/// </summary>
	protected virtual void ButtonOkUpgradeMenu(bool isShowShotDesc) {
		RemoveFromArrays(false);

		Destroy(gameObject, 1.45f);
		Instantiate(Global.activeObj.effectUpgrade, transform.position, Global.activeObj.effectUpgrade.rotation);
		SoundMaster.PlayEffectAfter(0.5f, Global.activeObj.soundUpgrade, transform.position);
		GUIDamageLabel.ShowDamage(transform.position + Vector3.up, 1.5f, lng_upgrade, Global.activeObj.gameSkin.GetStyle("CritLabel"));

		// The instance takes the prefab's name, without Unity's clone suffix, since the
		// achievements below are keyed by it.
		Unit newUnit = Instantiate(selectedUpgrade, transform.position, Quaternion.identity) as Unit;
		newUnit.name = selectedUpgrade.name;
		newUnit.SetCommandTo(TeamTypes.Player);
		newUnit.experience = experience;

		// Достижения на апгрейд
		Achievements.AddAchieve("Caregiver", newUnit.name, 1);
		Achievements.AddAchieve("Manager", newUnit.name, 1);

		if (DescrMonoBeh.isDescPin && isShowShotDesc) {
			newUnit.ShowDescription();
		}
		OnGui -= GUIDrawSelectUpgrade;
		if (guiDescBack != null) {
			guiDescBack.Destroy();
		}
		if (guiFoto != null) {
			guiFoto.Destroy();
		}
		if (guiSelectBack != null) {
			guiSelectBack.Destroy();
		}
		for (int i = guiFotoUpgrades.Count - 1; i > -1; i--) {
			guiFotoUpgrades[i].Destroy();
		}
		Engine.isShowGUI = true;
		// Runs on the new unit because this object is about to be destroyed.
		newUnit.StartCoroutine(newUnit.FreeAfterFrame());
	}
	/// <summary>
	/// Hides the new model while the upgrade effect plays, shows it after 1.5 s and frees Engine
	/// control 1.5 s after that.
	/// </summary>
	protected IEnumerator FreeAfterFrame() {
		objectRender.enabled = false;
		if (activeUpgradeUnit == this) {
			activeUpgradeUnit = null;
		}
		yield return new WaitForSeconds(1.5f);
		objectRenderer.enabled = true;
		yield return new WaitForSeconds(1.5f);
		Engine.FreeControll();
	}
	protected virtual string GetParamsText() {
		return lng_params;
	}
	#endregion
	protected virtual void SelectAbility(string fotoName) { }

	/// <summary>
	/// While a consumable is being used, a click only shows the description and passes this unit to
	/// OnUseConsume. Otherwise the unit takes Engine control when it is free, switches the drag
	/// raycast to the Ground layer and shows its ceil as a drag shadow.
	/// </summary>
	protected override void OnMouseDown() {
		if (Consumes.isUseState) {
			ShowDescription();
			OnUseConsume(this);
			return;
		}
		base.OnMouseDown();
		lastMouseDown = Time.realtimeSinceStartup;

		if (!isControllMy && Engine.IsControllIsFree()) {
			isControllMy = true;
			Engine.GetControll();
			groundMask = 1 << LayerMask.NameToLayer("Ground");
			ceilRenderer.material = Global.activeObj.dragShadow;
		}
	}
	float lastMouseUp;
	float lastMouseDown;
	/// <summary>
	/// Ends a press. A release within doubleClickMinTime of the previous one is ignored altogether
	/// and control stays taken. Otherwise control is freed and the ceil restored; a release within
	/// doubleClickTime toggles selection, and any other release ends a drag.
	/// </summary>
	protected virtual void OnMouseUp() {
		if (isControllMy) {
			if (lastMouseUp + Global.doubleClickMinTime > Time.realtimeSinceStartup) {
				return;
			}
			isControllMy = false;
			Engine.FreeControll();
			ceilRender.material = ceilNormal;
			if (lastMouseUp + Global.doubleClickTime > Time.realtimeSinceStartup) {
				ChangeSelect();
			} else {
				// The drag result is the ceil's offset from the model's rest point. Above 0.7 the
				// ceil has moved at least one cell: the horizontal offset is rounded, so (1.9, 0,
				// -0.2) becomes (2, 0, 0), and Replace's duration goes to
				// Engine.activeObject.UnSafeCalcTurn. Otherwise the ceil snaps back, the attack
				// area shows, and the put sound plays only if the press lasted past
				// timeBeforeDrag.
				Vector3 dif = ceilRenderer.transform.position - transform.TransformPoint(startObjectLocalPosition);
				objectRenderer.transform.localPosition = startObjectLocalPosition;
				if (dif.magnitude > 0.7f) { // Значит последнее положение юнита != последнему положении на клетке
					dif.y = 0;
					Vector3 finalPos = new Vector3(Mathf.Round(dif.x), 0, Mathf.Round(dif.z));
					SoundMaster.PlayUISound(Defaults.instance.soundsUnitPut);
					Engine.activeObject.UnSafeCalcTurn(Replace(finalPos));
				} else {
					ShowAttackArea();
					ceilRender.transform.localPosition = startObjectLocalPosition;
					if (lastMouseDown + Global.timeBeforeDrag < Time.realtimeSinceStartup) {
						SoundMaster.PlayUISound(Defaults.instance.soundsUnitPut);
					}
				}
			}
		}
		lastMouseUp = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Drags a player's described unit once the press has lasted timeBeforeDrag. The model follows
	/// the cursor's hit on the ground; the ceil snaps to the nearest cell inside the rect from
	/// ShowCeilsForMove, but keeps its last cell when the new cell holds a tile of another team.
	/// The ceil is then nudged toward the cursor: from 0.5 or more away it moves exactly 0.25,
	/// closer it moves half the gap, so a cursor 0.2 away pulls it 0.1.
	/// </summary>
	void OnMouseDrag() {
		if (isControllMy && lastMouseDown + Global.timeBeforeDrag < Time.realtimeSinceStartup && team == TeamTypes.Player && isUnitDesrc) {
			Rect canMove = ShowCeilsForMove();
			Ray ray = Camera.main.ScreenPointToRay(Joystick.MyCursorPos());
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 50, groundMask)) {
				// Сдвиг рендера юнита к курсору согласно оси x z
				objectRenderer.transform.position = new Vector3(hit.point.x, 0, hit.point.z);
				// Сдвиг клетки под юнитом к курсору, но с ограничениями - поле доступное для перемещения
				Vector3 ceilPos = new Vector3(Mathf.Round(Mathf.Clamp(hit.point.x, canMove.x + 0.5f, canMove.xMax - 0.5f)), 0.005f, Mathf.Round(Mathf.Clamp(hit.point.z, canMove.y + 0.5f, canMove.yMax - 0.5f)));
				Tile replaceTo = Engine.tiles[(int)ceilPos.x, (int)ceilPos.z];
				if (replaceTo != null && replaceTo.team != team) {
					ceilRenderer.transform.localPosition -= startObjectLocalPosition;
					ceilPos = transform.TransformPoint(ceilRenderer.transform.localPosition);
					ceilPos = new Vector3(Mathf.Round(ceilPos.x), 0, Mathf.Round(ceilPos.z));
				}
				Vector3 delta = hit.point;
				delta.y = 0;
				delta -= ceilPos;
				ceilPos += delta * 0.25f / Mathf.Clamp(delta.magnitude, 0.5f, 10000);
				ceilRenderer.transform.localPosition = transform.InverseTransformPoint(ceilPos) + startObjectLocalPosition;
			}
		}
	}
	/// <summary>
	/// Shows and returns the cells where the unit may be dropped: the player's move rect
	/// intersected with a square around the unit. In tactic state the square is the 3 by 3 cells
	/// around the action's start; otherwise it is 7 by 7 around pos. For pos (5, 3) that square
	/// spans x 1.5 to 8.49, and a move rect starting at x 2 trims it to 2. The rect is drawn on
	/// attackAreaCube with the highlight material.
	/// </summary>
	public Rect ShowCeilsForMove() {
		Rect canMove = Engine.activeObject.GetPlayerMoveRect();
		Vector2 pos = this.pos;
		Rect canRedest;
		// Точки куда нужно нажать для перемещения юнита
		if (Engine.isTacticState) {
			Vector3 start = Engine.TacticActionGetFor(this).startPos;
			canRedest = new Rect(start.x - 1.5f, start.z - 1.5f, 2.99f, 2.99f);
		} else {
			canRedest = new Rect(pos.x - dragDistance - 0.5f, pos.y - dragDistance - 0.5f, dragDistance * 2 + 0.99f, dragDistance * 2 + 0.99f);
		}
		Rect canShow = new Rect(Mathf.Max(canMove.x, canRedest.x), Mathf.Max(canMove.y, canRedest.y), 0, 0);
		canShow.xMax = Mathf.Min(canMove.xMax, canRedest.xMax);
		canShow.yMax = Mathf.Min(canMove.yMax, canRedest.yMax);

		Transform t = Global.activeObj.attackAreaCube;
		t.localScale = new Vector3(canShow.width, 1, canShow.height);
		t.position = new Vector3(canShow.center.x, 0.03f, canShow.center.y);
		t.renderer.enabled = true;
		t.renderer.material = Engine.mHightLightArea;
		return canShow;
	}
	/// <summary>
	/// Adds the unit to Engine.selectUnits, dropping the oldest entry past maxSelectUnits. A
	/// selection effect is spawned at the unit's centre and parented to the model: large units
	/// scale it to 1.65 times their mean footprint, so 2 by 2 gives 3.3; teams with any flag
	/// besides Player tint it red; and Simulate(0.5) skips the effect's first half second.
	/// </summary>
	public void Select() {
		if (!isSelect) {
			isSelect = true;
			Engine.selectUnits.Add(this);
			if (Engine.selectUnits.Count > Engine.activeObject.maxSelectUnits) {
				Engine.selectUnits[0].UnSelect();
			}
			print("Select " + unitName);
			effectSelect = Instantiate(Global.activeObj.selectEffect, unitCenter + Vector3.up * 0.03f, Global.activeObj.selectEffect.rotation) as Transform;
			effectSelect.name = Global.activeObj.selectEffect.name;
			ParticleSystem ps = effectSelect.particleSystem;
			if (this is BigUnit) {
				BigUnit t = this as BigUnit;
				ps.startSize = (t.unitWidth + t.unitHeight) * 0.5f * 1.65f;
			}
			ps.Clear();
			if ((team & ~TeamTypes.Player) > 0) {
				ps.startColor = new Color(1, 0.1f, 0);
			}
			ps.Simulate(0.5f);
			ps.Play();
			effectSelect.parent = objectRenderer.transform;
		}
	}
	/// <summary>
	/// Clears the selection and its effect; repeated calls do nothing.
	/// </summary>
	public void UnSelect() {
		if (isSelect) {
			isSelect = false;
			Engine.selectUnits.Remove(this);
			if (effectSelect) {
				Destroy(effectSelect.gameObject);
			}
		}
	}
	public void ChangeSelect() {
		if (isSelect) {
			UnSelect();
		} else {
			Select();
		}
	}

	/// <summary>
	/// Устанавливает постоянную принадлежность юнита к какой то команде (враг/игрок)
	/// </summary>
	/// <param name="newCommand">Новая цель юнита</param>
	public void SetCommandTo(TeamTypes newCommand) {
		// Sets both team and capturedFrom, so any capture ends without the CaptureStop steps.
		// Player units join Engine.playerUnits once, lose their AI and face -z; other teams are
		// unselected, leave that list, get their AI routine and face +z.
		team = newCommand;
		capturedFrom = newCommand;
		if (team == TeamTypes.Player) {
			if (!Engine.playerUnits.Contains(this)) {
				Engine.playerUnits.Add(this);
			}
			OnAIMove = AINoAction;
			transform.rotation = Quaternion.LookRotation(-Vector3.forward, Vector3.up);
		} else {
			UnSelect();
			Engine.playerUnits.Remove(this);
			OnAIMove = AIFunctions[unitAI];
			transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.up);
		}
	}
	/// <summary>
	/// Moves the unit to the captor's side for Global.captureTurns turns without touching
	/// capturedFrom, so isCapture turns true. AI is switched off and the capture effect is queued
	/// on TimeLine for effectStartTime. Heroes are left as they are.
	/// </summary>
	public void CaptureStart(TeamTypes captureTeam, float effectStartTime) {
		if (this is Hero) { // В движке мы перемещаем только юнитов, но на всякий случай - если герой значит баг
			return;
		}
		team = captureTeam;
		OnAIMove = AINoAction;
		captureTurns = Global.captureTurns;
		TimeLine.AddPoint(effectStartTime, AddCaptureEffect);
		print("Start capture for " + lng_name);
	}
	/// <summary>
	/// Used by Start after loading: the owner side is already set up, so only team and the effect
	/// are restored, and captureTurns keeps its loaded value.
	/// </summary>
	void CaptureUpdateAfterLoad(TeamTypes captureTeam) {
		print("Update capture for " + lng_name + " turns ramained " + captureTurns);
		team = captureTeam;
		AddCaptureEffect(new TimePoint(Time.time, AddCaptureEffect));
	}
	/// <summary>
	/// Keeps the effect in captureEffect so CaptureStop can destroy it.
	/// </summary>
	void AddCaptureEffect(TimePoint timePoint) {
		captureEffect = Instantiate(Global.activeObj.effectCapture, transform.position, Quaternion.identity) as Transform;
		SoundMaster.PlayEffectAfter(0, Global.activeObj.soundCapture, transform.position);
	}
	Transform captureEffect;

	/// <summary>
	/// Ends a capture: team goes back to capturedFrom, the AI routine returns for non-player
	/// owners, the counter is zeroed, the unit is unselected and the effect is destroyed after
	/// showAfter seconds.
	/// </summary>
	public void CaptureStop(float showAfter) {
		team = capturedFrom;
		if (team != TeamTypes.Player) {
			OnAIMove = AIFunctions[unitAI];
		}
		captureTurns = 0;
		UnSelect();
		if (captureEffect) {
			Destroy(captureEffect.gameObject, showAfter);
		}
		print("End capture for " + name);
	}
	// Нужны в сериализаторе, так как из-за ссылочности - если сохранить значение напрямую
	// то можно получить случай запятить юнита, сохранить, затем захватить несколько раз,
	// потом увести, отменить все аходы и вдруг понятся нужно что он в той первой команде
	public TeamTypes GetCaptureTeamForSave() {
		return capturedFrom;
	}
	/// <summary>
	/// Load setters write the raw field; Start later reconciles team and capturedFrom.
	/// </summary>
	public void SetCaptureTeamForLoad(TeamTypes setTeam) {
		capturedFrom = setTeam;
	}
	public int GetCaptureTurnsForSave() {
		return captureTurns;
	}
	public void SetCaptureTurnsForLoad(int turns) {
		captureTurns = turns;
	}
	/// <summary>
	/// Sets the paralysis counter and attaches an effect to the model with a DestroyAfterTurns
	/// component for the same number of turns.
	/// </summary>
	public void SetParalizeTurns(int turns) {
		paralizeTurns = turns;
		Transform effectParalize = Instantiate(Global.activeObj.effectParalize, transform.position, Quaternion.identity) as Transform;
		effectParalize.parent = objectRenderer.transform;
		effectParalize.gameObject.AddComponent<DestroyAfterTurns>().turns = turns;
	}

	/// <summary>
	/// Per-turn upkeep: heals by regeneration percent of maxLife, counts down a capture and
	/// releases it at 0, and lowers the paralysis counter. With captureTurns 2 the first call
	/// leaves 1 and the second reaches 0 and calls CaptureStop.
	/// </summary>
	public virtual void Regenerate() {
		if (regeneration > 0 && life < maxLife) {
			// The label shows the full regeneration amount even when the cap at maxLife lets less
			// through.
			GUIDamageLabel.ShowDamage(objectRenderer.transform, 0, (maxLife * (regeneration * 0.01f)).ToString("0"), Global.activeObj.gameSkin.GetStyle("HealLabel"));
			life = Mathf.Min(maxLife, life + maxLife * (regeneration * 0.01f));
			UpdateLifeColor();
		}
		if (team != capturedFrom) {
			print(Engine.turnNumber + " turn: " + name + " wait for uncapture " + captureTurns);
			captureTurns--;
			if (captureTurns <= 0) {
				CaptureStop(Global.timeToMove);
			}
		}
		paralizeTurns--;
	}
	/// <summary>
	/// Отображает перемещение союника
	/// </summary>
	/// <param name="direction">учловный вектор перемещения юнита</param>
	/// <returns>В секундах время перещещения юнита</returns>
	public virtual float Move(Vector3 direction) {
		// Takes one grid step when the unit is not paralysed and the cell in Engine.tiles is
		// empty. Player units are also refused a step whose z lands below Engine.activeObject.z -
		// 1 or at or above Engine.activeObject.z + Engine.playerCeils. Returns the step duration,
		// or 0 when the unit stays.
		if (paralizeTurns < 1 && Engine.tiles[x + (int)direction.x, z + (int)direction.z] == null) { // Проверка что клетка которую хотим занять пуста
			if (team == TeamTypes.Player) {
				if (z + direction.z < Engine.activeObject.z - 1 || z + direction.z >= Engine.activeObject.z + Engine.playerCeils) {
					return 0; // Выход за пределы поля юнитов игрока запрещен
				}
			}
			Engine.tiles.SetValue(null, x, z); // Очистка информации о юните в предыдущей ячейке - становиться null

			// Only the root moves here; ShowMove then pulls the model and ceil back by the same
			// vector and slides them forward, so the jump is seen as a walk.
			transform.Translate(direction, Space.World); // Физически перемещаем юнита в 3D мире, визуально перемещаются similar ceil и render
			Engine.tiles.SetValue(this, x, z); // Занятие клетки в массиве

			return ShowMove(direction);
		}
		return 0; // Значит юнит остается на месте и не тратит ход
	}

	public float ShowMove(Vector3 direction) {
		return ShowMove(direction, timeToMove);
	}
	/// <summary>
	/// Animates a step already made on the grid: model and ceil are moved back by direction so they
	/// appear in the old place, then lerp to their rest offsets over timeToMove while the walk clip
	/// plays. StopMoving is queued for the end. Outside tactic state Engine.TrigerActivateOn may
	/// lengthen the returned time through its ref argument.
	/// </summary>
	public float ShowMove(Vector3 direction, float timeToMove) {
		objectRenderer.transform.Translate(-direction, Space.World);
		ceilRenderer.transform.Translate(-direction, Space.World);
		float time = timeToMove;

		renderTrans = new Transference(objectRenderer.transform.localPosition, startObjectLocalPosition, time);
		OnUpdate += ShowTransform;
		ceilTrans = new Transference(ceilRenderer.transform.localPosition, Vector3.zero, time);
		OnUpdate += ShowCeilMove;

		objectRenderer.animation.Stop();
		objectRenderer.animation.Play("aniWalk");

		TimeLine.AddPoint(Time.time + time, StopMoving);
		// проверка Activate trigers
		if (!Engine.isTacticState) {
			Engine.TrigerActivateOn(this, ref time);
		}

		return time;
	}
	/// <summary>
	/// Visual-only move: slides the model and ceil by direction without touching the grid or the
	/// root, loops the walk clip and queues StopMoving.
	/// </summary>
	public void MoveTo(Vector3 direction, float timeToMove) {
		renderTrans = new Transference(objectRenderer.transform.localPosition, objectRenderer.transform.localPosition + direction, timeToMove);
		OnUpdate += ShowTransform;
		ceilTrans = new Transference(ceilRenderer.transform.localPosition, ceilRenderer.transform.localPosition + direction, timeToMove);
		OnUpdate += ShowCeilMove;

		objectRenderer.animation.Stop();
		objectRenderer.animation.Play("aniWalk");
		objectRenderer.animation["aniWalk"].wrapMode = WrapMode.Loop;
		TimeLine.AddPoint(Time.time + timeToMove, StopMoving);
	}
	/// <summary>
	/// Замена/поменятся местами с другим юнитом/если пустая клетка пойти на нее
	/// </summary>
	/// <param name="direction">Направление перемещения</param>
	/// <returns>Количество секунд на выполнение действия</returns>
	public virtual float Replace(Vector3 direction) {
		// Handles a drop by direction: a described, non-large unit of the same team swaps cells
		// with this one, an empty cell is walked into, and anything else does nothing and returns
		// 0. In tactic state the action target positions are updated and the attack area is
		// redrawn.
		Tile replaceWith = Engine.tiles[x + (int)direction.x, z + (int)direction.z];
		float time = 0;

		if (replaceWith is Unit && replaceWith.team == team && !(replaceWith is BigUnit) && (replaceWith as Unit).isUnitDesrc) {
			if (Engine.isTacticState) {
				Engine.TacticAction action = Engine.TacticActionGetFor(replaceWith as Unit);
				// In tactic state the partner may only be swapped when its action is enabled or it
				// started on this unit's position; otherwise the ceil snaps back and nothing
				// moves.
				if (!action.isEnabled && action.startPos != transform.position) {
					ceilRender.transform.localPosition = startObjectLocalPosition;
					return 0;
				}
				action.targetPos = replaceWith.transform.position - direction;
			}
			time = ShowReplace(direction, false);
			// The swap takes as long as the slower of the two slides.
			time = Mathf.Max(time, (replaceWith as Unit).ShowReplace(-direction, true));
		} else if (replaceWith == null) {
			// The model is a child of the root, so Move's Translate carries it one more step and
			// ShowMove pulls it back; with this pre-shift the model already stands on the
			// destination, so only the ceil slides and idle replaces the walk.
			objectRenderer.transform.Translate(direction, Space.World);
			time = Move(direction);
			objectRenderer.animation.Play("aniWait");
		}
		if (Engine.isTacticState) {
			Engine.TacticActionGetFor(this).targetPos = transform.position;
			ShowAttackArea();
		}
		return time;
	}
	/// <summary>
	/// One half of a swap: moves the root and writes this unit into Engine.tiles at x, z, then
	/// slides the ceil home. Only the partner, with isAniObjRenderer true, has its model pulled
	/// back and walked; the dragged unit's model was already reset by OnMouseUp and moves with the
	/// root.
	/// </summary>
	protected virtual float ShowReplace(Vector3 direction, bool isAniObjRenderer) {
		transform.Translate(direction, Space.World);
		Engine.tiles.SetValue(this, x, z);
		float time = timeToMove;
		if (isAniObjRenderer) {
			objectRenderer.transform.Translate(-direction, Space.World);
			renderTrans = new Transference(objectRenderer.transform.localPosition, startObjectLocalPosition, time);
			OnUpdate += ShowTransform;
			objectRenderer.animation.CrossFade("aniWalk");
		}
		ceilRenderer.transform.Translate(-direction, Space.World);
		ceilTrans = new Transference(ceilRenderer.transform.localPosition, Vector3.zero, time);
		OnUpdate += ShowCeilMove;

		TimeLine.AddPoint(Time.time + time, StopMoving);
		return time;
	}
	/// <summary>
	/// End of a move: detaches both slide handlers and cross-fades to idle at a random phase over
	/// 0.1 s.
	/// </summary>
	protected virtual void StopMoving(TimePoint timePoint) {
		OnUpdate -= ShowTransform;
		OnUpdate -= ShowCeilMove;
		objectRenderer.animation["aniWait"].normalizedTime = UnityEngine.Random.value;
		objectRenderer.animation.CrossFade("aniWait", 0.1f);
	}

	/// <summary>
	/// Проверка выбранной для атаки цели на принадлежность к враждебной нашему юниту команде и ее свойств актуальных при указании команды для атаки
	/// </summary>
	protected virtual bool CheckTargetCommand(Tile target) {
		// Условия задают правила для разных управляемых юнитов
		return (target is Unit &&
								target.team != TeamTypes.None &&
								(target.team & team) == 0 &&
								target.gameObject.activeSelf &&
								(team != TeamTypes.None || target.team != TeamTypes.Player) &&
								(team != TeamTypes.None || target.team != TeamTypes.Friend) &&
								(team != TeamTypes.Player || target.team != TeamTypes.Friend) &&
								!(team == TeamTypes.Friend && target.team == TeamTypes.Player));
	}
	/// <summary>
	/// Атака юнита в указанном или нескольких соседних направлениях
	/// </summary>
	/// <returns>Если юнит мертв - то он будет удален из массива активных юнитов</returns>
	public virtual void Attack(out int deadCount, ref float startTime) {
		// Resolves one attack starting at startTime; captured or paralysed units do nothing.
		// Otherwise the selector for attackType picks targets, the lunge is queued, one critical
		// roll applies to all targets, and each target takes InputDamage half a hitTime after the
		// start. On return deadCount holds the kills and startTime the time the slowest target
		// finished reacting, at least startTime + hitTime, so callers can chain attacks.
		deadCount = 0;
		totalExp.Clear();
		if (team != capturedFrom || paralizeTurns > 0) { // Захваченные юниты не могут атаковать, парализованные тоже
			return;
		}
		activeTargets = STFunctions[attackType](this);
		if (activeTargets.Count > 0) {
			ShowHitOnActiveTargets(startTime);

			float finalDamage = damage + damageBuff;
			bool isCriticalDamage = false;
			// A critical multiplies damage plus buff by Global.criticalCoef: damage 10, buff 2 and
			// a coefficient of 2 give 24 to every target.
			if (UnityEngine.Random.Range(0, 100) < critical) { // Проверка на критический урон
				isCriticalDamage = true;
				finalDamage *= Global.criticalCoef;
				SoundMaster.PlayEffectAfter(startTime - Time.time, Global.activeObj.soundCritical, objectRenderer.transform.position);
				foreach (Unit t in activeTargets) {
					t.StartCoroutine(t.ShowEffectAfter(startTime - Time.time, Global.activeObj.effectCritical));
				}
				GUIDamageLabel.ShowDamage(objectRenderer.transform, startTime - Time.time, lng_crit, Global.activeObj.gameSkin.GetStyle("CritLabel"));
				lastBlinkOnHit = Global.activeObj.blinkOnCrit;
			} else {
				lastBlinkOnHit = Global.activeObj.blinkOnHit;
			}
			Vector2 killExp = new Vector2();
			float endTime = 0;
			float maxTime;
			bool isPlayerAttack = team == TeamTypes.Player;
			foreach (Unit t in activeTargets) {
				isPlayerAttack |= t.team == TeamTypes.Player;
				maxTime = t.InputDamage(finalDamage, damageType, startTime + 0.5f * hitTime, isCriticalDamage);
				maxTime = Mathf.Max(maxTime, startTime + hitTime);
				if (effectAttack != null) {
					t.StartCoroutine(t.ShowEffectAfter(startTime - Time.time + 0.5f * hitTime, effectAttack));
				}
				if (t.life <= 0) {
					deadCount++;
					// Only player kills give experience: expGainForEnemy times the victim's
					// ExpCoefForUnit, stored with the victim's level. Victims with a coefficient
					// of 0 give none and do not count toward the combo.
					if (team == TeamTypes.Player && t.ExpCoefForUnit != 0) {
						killExp.x = Engine.activeObject.expGainForEnemy * t.ExpCoefForUnit;
						killExp.y = t.level;
						totalExp[t.transform.position.ToString()] = killExp;
					}
				}
				endTime = Mathf.Max(endTime, maxTime);
			}
			if (totalExp.Count > 1) { // Нужно только при убийстве юнита, иначе не обновить на 0
				Achievements.UpdateAchieve("Combo", totalExp.Count);
			}
			float addTime = startTime - Time.time + hitTime;
			// Each kill gives its experience to every unit in Engine.playerUnits, and the
			// attacking unit gets another 20% on top, so when it is in that list it receives 1.2
			// times the amount.
			foreach (Vector2 p in totalExp.Values) {
				foreach (Unit player in Engine.playerUnits) {
					player.AddExp(p.x, p.y, addTime);
				}
				AddExp(p.x * 0.2f, p.y, addTime);
				Achievements.AddAchieve("Knockouts", 1);
			}
			startTime = endTime;
		}
		damageBuff = 0;
	}
	/// <summary>
	/// Отображает получение урона юнитом
	/// </summary>
	/// <returns>Время за которое юнит получает полный урон</returns>
	public virtual float InputDamage(float inputDamage, DamageTypes inputDamageType, float startTime, bool isCrit) {
		// Applies one hit and returns when this unit's reaction ends. Dead units ignore it; a
		// captured unit is freed instead of damaged. Next comes the dodge roll, which adds the
		// dodge clip's length. Then shield and defence: input 20 against shield 5 and physical
		// defence 30 leaves 15 * 70 * 0.01 = 10.5 damage, shown as 10; against shield 25 the
		// shield drops to 5 and life is untouched.
		if (life <= 0) {
			return startTime;
		}
		if (team != capturedFrom) {
			print(Engine.turnNumber + " turn " + name + " was uncapture by input damage");
			CaptureStop(startTime - Time.time);
			TimeLine.AddPoint(startTime, ShowAniHit);
			SoundMaster.PlayEffectAfter(startTime - Time.time, soundsHit, transform.position);
			return startTime;
		}
		if (UnityEngine.Random.Range(0, 100) < dexterity) {
			SoundMaster.PlayEffectAfter(startTime - Time.time, Global.activeObj.soundAvoid, objectRenderer.transform.position);
			GUIDamageLabel.ShowDamage(objectRenderer.transform, startTime - Time.time, lng_miss, Global.activeObj.gameSkin.GetStyle("CritLabel"));
			TimeLine.AddPoint(startTime, ShowAvoid);
			return startTime + Global.activeObj.aniAvoid.length;
		}
		float dif = _defenceShield - inputDamage;
		if (dif >= 0) {
			dif = 0;
			if (inputDamage > 0) { // показываем что не нулевой удар
				defenceShield -= inputDamage;
				GUIDamageLabel.ShowDamage(objectRenderer.transform, startTime - Time.time, ((int)(-inputDamage)).ToString() + (isCrit ? "!" : string.Empty), Global.activeObj.gameSkin.GetStyle("BuffLabel"));
				TimeLine.AddPoint(startTime, ShowAniHit);
				SoundMaster.PlayEffectAfter(startTime - Time.time, soundsHit, transform.position);
			}
			return startTime; // В данном случае нельзя запоминать время когда было последнее обновление, чтобы загонять время перебегания, иначе битвы будут браться вечными :)!!!
		} else {
			inputDamage -= _defenceShield;
			if (_defenceShield > 0) {
				GUIDamageLabel.ShowDamage(objectRenderer.transform, startTime - Time.time, ((int)(-_defenceShield)).ToString() + (isCrit ? "!" : string.Empty), Global.activeObj.gameSkin.GetStyle("BuffLabel"));
			}
			defenceShield = 0;
			// Defence is a percent of what passed the shield; the Max keeps a defence above 100
			// from healing.
			inputDamage = Mathf.Max(0, inputDamage * (100 - defences[(int)inputDamageType]) * 0.01f);
			life -= inputDamage;
			dif = inputDamage;
		}

		GUIDamageLabel.ShowDamage(objectRenderer.transform, startTime - Time.time, ((int)dif).ToString() + (isCrit ? "!" : string.Empty), Global.activeObj.gameSkin.GetStyle(inputDamageType == DamageTypes.Physic ? "DamageLabel" : "MagicLabel"));

		// The blink material lasts Global.blinkTime, after which ShowBlinkAfter restores the
		// default one.
		StartCoroutine(ShowBlinkAfter(startTime - Time.time, isCrit ? Global.activeObj.blinkOnCrit : Global.activeObj.blinkOnHit));
		if (life > 0) {
			if (effectHit) {
				StartCoroutine(ShowEffectAfter(startTime - Time.time, effectHit));
			}
			TimeLine.AddPoint(startTime, ShowAniHit);
			SoundMaster.PlayEffectAfter(startTime - Time.time, soundsHit, transform.position);
			return startTime;
		} else {
			// A killing blow takes the unit off the board now and returns after the death clip. A
			// player's described non-hero unit also sets isNeedTurnBack and, while
			// Engine.isHelperTurnBack is still false and a turn-back consume is owned, points the
			// help hint at it.
			RemoveNowDeathOn(startTime);
			startTime += objectRenderer.animation["aniDeath"].length;
			if (team == TeamTypes.Player && isUnitDesrc && !(this is Hero)) { // Кладбище - если погиб юнит игрока
				Achievements.AddAchieve("Undertaker", 1);
				Engine.activeObject.isNeedTurnBack = true;
				if (!Engine.isHelperTurnBack && Consumes.GetCountOf(ConsumeTypes.TurnBack) > 0) {
					Helper.OnMessageIncome(lng_turnBackHelp, Consumes.instance.showParams[(int)ConsumeTypes.TurnBack].object3D, false);
					Engine.isHelperTurnBack = true;
				}
			}
			return startTime;
		}
	}
	/// <summary>
	/// Queued by InputDamage: plays the dodge on its layer, then idle.
	/// </summary>
	void ShowAvoid(TimePoint timePoint) {
		objectRenderer.animation.Play("aniAvoid");
		objectRenderer.animation.PlayQueued("aniWait");
	}
	/// <summary>
	/// Plays the hit reaction and queues idle, only while objectRender exists.
	/// </summary>
	void ShowAniHit(TimePoint timePoint) {
		if (objectRender) {
			objectRenderer.animation.CrossFade("aniHit", 0.1f);
			objectRenderer.animation.PlayQueued("aniWait");
		}
	}
	/// <summary>
	/// Waits, swaps in the blink material for Global.blinkTime, then restores the default material
	/// and reapplies the health tint, which lives on that material.
	/// </summary>
	public IEnumerator ShowBlinkAfter(float waitTime, Material blinkMaterial) {
		yield return new WaitForSeconds(waitTime);
		this.SetMaterial(blinkMaterial);
		yield return new WaitForSeconds(Global.blinkTime);
		this.ResetMaterial();
		UpdateLifeColor();
	}
	/// <summary>
	/// Queues the three stages of the attack motion on TimeLine: lunge and bullet at startTime,
	/// return and main effect half a hitTime later, and the final snap one TimeLine.deltaTime
	/// before the end. With startTime 10 and hitTime 0.3 the points are 10, 10.15 and 10.3 less
	/// that step.
	/// </summary>
	protected void ShowHitOnActiveTargets(float startTime) {
		TimeLine.AddPoint(startTime, ShowHitOnActiveTargets1);
		startTime += hitTime * 0.5f;
		TimeLine.AddPoint(startTime, ShowHitOnActiveTargets2);
		startTime += hitTime * 0.5f - TimeLine.deltaTime;
		TimeLine.AddPoint(startTime, ShowHitOnActiveTargets3);
	}
	void ShowHitOnActiveTargets1(TimePoint timePoint) {
		if (soundsAttack.Length > 0) {
			SoundMaster.PlayEffectAfter(0, soundsAttack, objectRenderer.transform.position);
		}
		OnUpdate += ShowTransform;
		// The lunge target lies 0.3 units from the rest offset toward AttackEffectPosition and is
		// reached in half a hitTime.
		Vector3 lungePos = transform.InverseTransformPoint(new Vector3(AttackEffectPosition.x, 0, AttackEffectPosition.y) - objectRenderer.transform.localPosition).normalized * 0.3f + objectRenderer.transform.localPosition;
		renderTrans = new Transference(objectRenderer.transform.localPosition, lungePos, hitTime * 0.5f);
		// Пуля
		if (bullet) {
			Bullet.CreateBullet(bullet, timePoint.time, GetBulletStartPos(), timePoint.time + hitTime * 0.5f, new Vector3(AttackEffectPosition.x, 0, AttackEffectPosition.y) + Vector3.up * 0.3f);
		}
	}
	protected virtual Vector3 GetBulletStartPos() {
		return unitCenter + bullet.localPosition;
	}
	/// <summary>
	/// Walks the model back to rest over the second half, one frame shorter so it arrives before
	/// the snap.
	/// </summary>
	void ShowHitOnActiveTargets2(TimePoint timePoint) {
		renderTrans = new Transference(objectRenderer.transform.localPosition, startObjectLocalPosition, hitTime * 0.5f - Time.deltaTime);
		if (effectAttackMain != null) {
			Instantiate(effectAttackMain, new Vector3(AttackEffectPosition.x, 0, AttackEffectPosition.y), effectAttackMain.rotation);
		}
	}
	/// <summary>
	/// Detaches the lerp and places the model exactly at rest.
	/// </summary>
	void ShowHitOnActiveTargets3(TimePoint timePoint) {
		OnUpdate -= ShowTransform;
		objectRenderer.transform.localPosition = startObjectLocalPosition;
	}
	public void SetMaterial(Material matToSet) {
		objectRenderer.material = matToSet;
	}
	public void ResetMaterial() {
		objectRenderer.material = defaultMaterial;
	}
	/// <summary>
	/// Either animates the health bar or tints the default material. The tint keeps red full and
	/// scales green and blue with life above 20%: lifePart 0.6 gives (0.6 - 0.2) / 0.8 = 0.5, so
	/// colour (1, 0.5, 0.5); at 20% or less the unit is pure red.
	/// </summary>
	public void UpdateLifeColor() {
		if (Global.isHealthBars) {
			float newHealthBar = lifePart;
			if (healthBar != newHealthBar) {
				// Started by name so StopCoroutine with the same string can cancel a running
				// animation before a new one starts.
				StopCoroutine("HealthBarAnimate");
				StartCoroutine("HealthBarAnimate", newHealthBar);
			}
		} else {
			float noRed = Mathf.Max(0, (life / maxLife - 0.2f) / 0.8f);
			SetColor(new Color(1, noRed, noRed));
		}
	}
	public virtual void SetColor(Color color) {
		defaultMaterial.color = color;
	}
	/// <summary>
	/// Moves healthBar toward end in steps of a tenth of the whole change every 0.01 s, about ten
	/// steps, then sets it to end exactly.
	/// </summary>
	IEnumerator HealthBarAnimate(float end) {
		float start = healthBar;
		if (end < start) {
			for (; healthBar > end; ) {
				yield return new WaitForSeconds(0.01f);
				healthBar += (end - start) * 0.1f;
			}
		} else {
			for (; healthBar < end; ) {
				yield return new WaitForSeconds(0.01f);
				healthBar += (end - start) * 0.1f;
			}
		}
		healthBar = end;
	}

	/// <summary>
	/// Spawns the effect in the world at the unit's position after a delay; ShowNativeEffectAfter
	/// instead parents it to the model so it follows moves.
	/// </summary>
	public virtual IEnumerator ShowEffectAfter(float time, Transform effect) {
		yield return new WaitForSeconds(time);
		Instantiate(effect, transform.position, effect.rotation);
	}
	public virtual IEnumerator ShowNativeEffectAfter(float time, Transform effect) {
		yield return new WaitForSeconds(time);
		(Instantiate(effect, transform.position, effect.rotation) as Transform).parent = objectRenderer.transform;
	}
	/// <summary>
	/// Проиграваем анимацию смерти юнита и затем удаляемего
	/// </summary>
	public virtual void RemoveNowDeathOn(float timeToDeth) {
		// Takes the unit off the board at once, so its cell and lists are free for the rest of the
		// turn, while the death plays later. A knockout trigger prefab is replaced by an instance
		// at the unit's position that keeps the prefab's name, which SerializeParams saves;
		// ShowDeath is queued one frame after timeToDeth.
		RemoveFromArrays(true);
		if (KnokoutTrigger) {
			string trigerName = KnokoutTrigger.name;
			KnokoutTrigger = Instantiate(KnokoutTrigger, transform.position, KnokoutTrigger.transform.rotation) as Triger;
			KnokoutTrigger.name = trigerName;
			StartCoroutine(OnKnokoutTrigger(timeToDeth - Time.time));
		}
		TimeLine.AddPoint(timeToDeth + Time.deltaTime, ShowDeath);
	}
	/// <summary>
	/// Waits for the end of the frame and the next fixed step before firing the trigger for the
	/// active hero, and subtracts both frame times from the delay it passes.
	/// </summary>
	IEnumerator OnKnokoutTrigger(float waitTime) {
		yield return new WaitForEndOfFrame(); // позиция анимации обновляется уже после вызова Start по этой причине ставится временная задержка
		yield return new WaitForFixedUpdate(); // вызов внутри фиксед апдейта приводит к неопределенному поведению
		KnokoutTrigger.OnTriger(Hero.activeHero, waitTime - Time.fixedDeltaTime - Time.deltaTime);
	}
	/// <summary>
	/// Unregisters the unit from its grid cell, Engine.activeUnits, the player list and selection,
	/// drops its collider so it takes no more clicks, closes descriptions and any full window, and
	/// removes it from the speed list. When isCreateSoul is set and there is room, a player's
	/// described unit leaves a soul built from its health share.
	/// </summary>
	public virtual void RemoveFromArrays(bool isCreateSoul) {
		Engine.tiles[x, z] = null;
		Engine.activeUnits.Remove(this);
		if (team == TeamTypes.Player && isUnitDesrc) {
			Engine.playerUnits.Remove(this);
			if (isCreateSoul && Engine.playerUnits.Count < Engine.activeObject.maxUnitsCount) {
				FireOfSoul newFire = new FireOfSoul(Mathf.Clamp(lifePart, 0, 1));
				bool isSetted = false;
				// Souls stay sorted by ascending regenForwardPos: a new one is inserted before the
				// first larger value, so with 3 and 7 stored a 5 goes between them, and an equal
				// value goes after the existing ones.
				for (int i = 0; i < Engine.activeSouls.Count; i++) {
					if (Engine.activeSouls[i].regenForwardPos > newFire.regenForwardPos) {
						Engine.activeSouls.Insert(i, newFire);
						isSetted = true;
						break;
					}
				}
				if (!isSetted) {
					Engine.activeSouls.Add(newFire);
				}
			}
		}
		if (isSelect) {
			Engine.selectUnits.Remove(this);
		}
		if (DescrMonoBeh.activeDescriptionObj == this) { // Убрали описание
			DescrMonoBeh.RemoveDescription(true);
		}
		if (collider) {
			Destroy(collider);
		}
		// Closes whichever unit's full window is open, not only this unit's.
		if (ActiveDescrUnit) {
			ActiveDescrUnit.ButtonCloseFullDesc(false);
		}
		Engine.activeObject.RemoveFromSpeedList(this);
	}
	/// <summary>
	/// Обновление Consumes после задержки
	/// </summary>
	static IEnumerator ApdateConsumesAfter(float time) {
		// Static so it can run on another object after this one is destroyed; refreshes consume
		// cooldowns after the delay.
		yield return new WaitForSeconds(time);
		Consumes.UpdateCallDowns();
	}

	/// <summary>
	/// Death visuals at the queued time. With a 14% chance, rolls 86 to 99, a described unit says a
	/// translated knockout phrase; then the knockout sound, clip and effect play, the effect turned
	/// like the model. ShowDeath2 is queued after the death clip, and a drop roll below
	/// dropChance.chance spawns an item.
	/// </summary>
	public virtual void ShowDeath( TimePoint timePoint ) {
		if (isUnitDesrc && Global.activeObj.KnockoutPhrases.Length > 0 && UnityEngine.Random.Range(0, 100) > 85) {
			Toking.CreateTokingHint(transform.position + Vector3.up, new GUIContent(ClientSQL.GetTranslate(Global.activeObj.KnockoutPhrases[UnityEngine.Random.Range(0, Global.activeObj.KnockoutPhrases.Length)])), Global.activeObj.gameSkin.GetStyle("Toking"));
		}
		if (soundsKnockout.Length > 0) {
			SoundMaster.PlayEffectAfter(0, soundsKnockout, unitCenter);
		}
		objectRenderer.animation.CrossFade("aniDeath");
		if (effectKnockout) {
			Transform effectKnockoutInst = (Instantiate(effectKnockout, objectRenderer.transform.position, effectKnockout.rotation) as Transform);
			effectKnockoutInst.rotation *= Quaternion.FromToRotation(startObjectDirection, objectRenderer.transform.forward);
		}
		TimeLine.AddPoint(timePoint.time + aniDeath.length, ShowDeath2);
		// Дроп при смерти
		if (UnityEngine.Random.Range(0, 100) < dropChance.chance) {
			Transform dropItem;
			// The unit's own item list wins; without one, on easy difficulty a player with no
			// turn-back consume gets one 30% of the time, and otherwise the level's drop table is
			// used.
			if (dropChance.dropItems != null && dropChance.dropItems.Length > 0) {
				dropItem = dropChance.DiceItem();
			} else {
				if (Global.difficultLevel == DifficultTypes.Easy && Consumes.GetCountOf(ConsumeTypes.TurnBack) == 0 && UnityEngine.Random.value > 0.7f) {
					dropItem = Serializer.GetTrigerEtalon("Consume2TurnBack").transform;
				} else {
					dropItem = Engine.activeObject.dropChance.DiceItem();
				}
			}
			(Instantiate(dropItem, transform.position, dropItem.rotation) as Transform).name = dropItem.name;
		}
	}
	/// <summary>
	/// After the death clip a player's described unit sends its soul effect while
	/// Engine.activeSouls has room, then the object is destroyed at the end of the frame.
	/// </summary>
	protected virtual void ShowDeath2(TimePoint timePoint) {
		if (team == TeamTypes.Player && isUnitDesrc && Engine.activeSouls.Count < Engine.activeObject.maxUnitsCount) {
			Instantiate(Global.activeObj.effectSoulMove, transform.position, Global.activeObj.effectSoulMove.rotation);
			Engine.activeObject.StartCoroutine(ApdateConsumesAfter(0.4f));
		}
		Destroy(gameObject, Time.deltaTime); // Уничтожаем юнита
	}

	/// <summary>
	/// Adds experience scaled by LevelUpSettings.GetKoef for this level against the source's level.
	/// At most one level is gained per call and the remainder is kept: 900 plus 300 gives the next
	/// level with 200 left. At an upgrade point the menu is queued instead of the level; health is
	/// refilled either way.
	/// </summary>
	public void AddExp(float exp, float lvl, float waitTime) {
		experience += exp * LevelUpSettings.GetKoef(level, (int)lvl);
		if (experience >= experienceToLevelUp) {
			SoundMaster.PlayEffectAfter(waitTime, Global.activeObj.soundLevelUp, objectRenderer.transform.position);
			GUIDamageLabel.ShowDamage(objectRenderer.transform, waitTime, lng_levelUp, Global.activeObj.gameSkin.GetStyle("CritLabel"));
			if (gameObject.activeInHierarchy) {
				StartCoroutine(ShowEffectAfter(waitTime, Global.activeObj.effectLevelUp));
			}
			experience -= experienceToLevelUp;
			if ((level + 1) % levelToUpgrde == 0 && team == TeamTypes.Player && upgradeTo.Length > 0) {
				experienceToLevelUp = float.MaxValue;
				life = maxLife;
				UpdateLifeColor();
				Engine.onTurnEnd.Enqueue(ShowUpgradeMenu);
			} else {
				SetLevel(level + 1);
				life = maxLife;
				UpdateLifeColor();
			}
		}
	}
	/// <summary>
	/// Rescales maxLife and damage by grainByLvl to the power of the level difference, so it works
	/// in either direction from any start; life is left to the caller. LoadParams relies on this to
	/// lift prefab stats to the saved level.
	/// </summary>
	public void SetLevel(int newLevel) {
		float newKoef = Mathf.Pow(grainByLvl, newLevel - level);
		maxLife *= newKoef;
		damage *= newKoef;
		level = newLevel;
	}

	#region Сериализация
	/// <summary>
	/// Метод сериализации параметров юнита без данных о его 3Д состоянии - префабы будут восстанавливать его из памяти
	/// </summary>
	public virtual void SerializeParams(Stream stream) {
		// Writes the unit's changing state in a fixed order; LoadParams must read the same fields
		// in the same order. The knockout trigger is written as a flag followed by its name only
		// when present.
		Serializer.SerializeInt(level, stream);
		Serializer.SerializeFloat(experience, stream);
		Serializer.SerializeFloat(life, stream);
		Serializer.SerializeFloat(damageBuff, stream);
		Serializer.SerializeFloat(defenceShield, stream);
		Serializer.SerializeInt((int)unitAI, stream);
		Serializer.SerializeInt((int)team, stream);
		Serializer.SerializeInt((int)GetCaptureTeamForSave(), stream);
		Serializer.SerializeInt(GetCaptureTurnsForSave(), stream);
		Serializer.SerializeInt(paralizeTurns, stream);
		Serializer.SerializeBool(KnokoutTrigger != null, stream);
		if (KnokoutTrigger != null) {
			Serializer.SerializeString(KnokoutTrigger.name, stream);
		}
		Serializer.SerializeBool(getIsSelect, stream);
	}
	/// <summary>
	/// Индекс входит как параметр а после заполнение
	/// </summary>
	public virtual void LoadParams(ref int index, byte[] data) {
		// Reads fields in the order SerializeParams writes them, advancing index. Level goes
		// through SetLevel so stats scale from the prefab's level; team and capture fields are set
		// raw for Start to reconcile; paralysis is re-applied with its effect only when positive;
		// the trigger is reloaded from Resources by name; a saved selection calls Select.
		SetLevel(Serializer.GetInt(ref index, data));
		experience = Serializer.GetFloat(ref index, data);
		life = Serializer.GetFloat(ref index, data);
		UpdateLifeColor();
		damageBuff = Serializer.GetFloat(ref index, data);
		defenceShield = Serializer.GetFloat(ref index, data);
		unitAI = (AITypes)Serializer.GetInt(ref index, data);
		team = (TeamTypes)Serializer.GetInt(ref index, data);
		SetCaptureTeamForLoad((TeamTypes)Serializer.GetInt(ref index, data));
		SetCaptureTurnsForLoad(Serializer.GetInt(ref index, data));
		int savedParalizeTurns = Serializer.GetInt(ref index, data);
		if (savedParalizeTurns > 0) {
			SetParalizeTurns(savedParalizeTurns);
		}
		if (Serializer.GetBool(ref index, data)) {
			string trigerName = Serializer.GetString(ref index, data);
			KnokoutTrigger = Serializer.LoadFromResources<Triger>("Trigers/" + trigerName);
		} else {
			KnokoutTrigger = null;
		}
		if (Serializer.GetBool(ref index, data)) {
			Select();
		}
	}
	#endregion

	#region Состояния атак для различных видов атак юнитов. Сделаны как указатели наа функции, параметр - атакующий юнит
	// Если атака не определена
	static List<Unit> STNone(Unit fromUnit) { return new List<Unit>(); }
	// В одну точку
	static List<Vector2> GetPointTargets(Unit fromUnit) {
		// Returns the cells in the square of side hitRange * 2 + 1 around x, z, clipped to
		// 1..width and 1..height, that hold a valid target. For x 2 and hitRange 2 the columns run
		// from 1 to 4.
		List<Vector2> targets = new List<Vector2>();
		Tile activeObj;
		int max = Math.Min(Engine.activeObject.width, fromUnit.x + fromUnit.hitRange);
		int maxZ = Math.Min(Engine.activeObject.height, fromUnit.z + fromUnit.hitRange);

		for (int tempX = Math.Max(1, fromUnit.x - fromUnit.hitRange); tempX <= max; tempX++) {
			for (int tempZ = Math.Max(1, fromUnit.z - fromUnit.hitRange); tempZ <= maxZ; tempZ++) {
				activeObj = Engine.tiles[tempX, tempZ];
				if (fromUnit.CheckTargetCommand(activeObj)) { // Если объект который находиться в зоне атаке валидный юнит (a не препятсвие, не мина или тиму) атакующему юниту то цель валида и добаввляется
					targets.Add(new Vector2(tempX, tempZ));
				}
			}
		}
		return targets;
	}
	/// <summary>
	/// Scores this unit as a target for fromUnit; higher is preferred. Worked case: base 5,
	/// physical defence 20 adds (100 - 20) * 0.1 = 8, half health adds 5 for a player or easy-mode
	/// source, hitRange 1 and one attack add 0.6, and a distance of 1 takes 1.1, giving 17.5. An
	/// adjacent described unit of another team gains 100 unless fromUnit is a Boss.
	/// </summary>
	float GetMyPriorityForTarget(Unit fromUnit, Vector2 attackPos) {
		float retP = priorityForTarget;
		float def = (100 - defences[(int)(fromUnit.damageType)]) * 0.1f;
		retP += def; // защита юнита
		retP -= _defenceShield / maxLife * def;
		// On normal difficulty computer units weigh lost health by a random factor between -10 and
		// 10 instead of 10.
		if (fromUnit.team != TeamTypes.Player && Global.difficultLevel == DifficultTypes.Normal) {
			retP += (1 - (life + _defenceShield) / maxLife) * UnityEngine.Random.Range(-10f, 10f);  // жизнь юнита
		} else {
			retP += (1 - (life + _defenceShield) / maxLife) * 10;  // жизнь юнита
		}
		retP += hitRange * 0.5f + attackCount * 0.1f;
		// On easy difficulty computer units invert the score before distance and bonuses, so they
		// prefer the targets a player unit would pick last.
		if (Global.difficultLevel == DifficultTypes.Easy && fromUnit.team != TeamTypes.Player) {
			retP = 100 - retP;
		}
		// Distance runs from this unit's pos to attackPos, the cell the attack is scored from; a
		// selected target gets 20 more from player units.
		retP -= Vector2.Distance(this.pos, attackPos) * 1.1f; // Дистанция между нами
		if (isSelect && fromUnit.team == TeamTypes.Player) { // Поощряем юиты игрока указывать на выделенный юнит
			retP += 20;
		}
		if (isUnitDesrc && fromUnit.team != team && fromUnit.team != TeamTypes.Boss && Vector2.Distance(fromUnit.pos, this.pos) < 1.9f) { // Юниты атакуют агрессивнее рядом
			retP += 100;
		}
		return retP;
	}
	// Атака одиночным выстрелом по наиболее приоритетному юниту в зоне атаки
	static List<Unit> STPoint(Unit fromUnit) {
		// Single target with the highest score; ties keep the first cell scanned, column by
		// column. The effect is aimed at the target's centre.
		List<Vector2> targets = GetPointTargets(fromUnit);
		if (targets.Count == 0) {
			return new List<Unit>();
		} else {
			float best = float.MinValue, tempP;
			Unit activeTarget = null, t;
			foreach (Vector2 c in targets) {
				t = Engine.tiles[(int)c.x, (int)c.y] as Unit;
				tempP = t.GetMyPriorityForTarget(fromUnit, c);
				if (tempP > best) {
					best = tempP;
					activeTarget = t;
					Vector3 ct = t.unitCenter;
					fromUnit.AttackEffectPosition = new Vector2(ct.x, ct.z); //  Эффект смещен в сторону точки куда стрельнули
				}
			}
			return new List<Unit> { activeTarget };
		}
	}

	// Атака одиночным выстрелом по наиболее приоритетному юниту в зоне атаки
	static List<Unit> STHealPoint(Unit fromUnit) {
		// Single heal target with the highest heal score, starting from the first cell and keeping
		// it on ties; the effect is aimed at that cell.
		List<Vector2> targets = GetPointTargets(fromUnit);
		if (targets.Count == 0) {
			return new List<Unit>();
		} else {
			Vector2 bestPos = targets[0], tempPos;
			Unit activeTarget = Engine.tiles[(int)bestPos.x, (int)bestPos.y] as Unit, t;
			float bestP = activeTarget.GetMyPriorityForHeal(), tempP;
			for (int i = 1; i < targets.Count; i++) { // Первый нам не требуется так как инициализировали его выше + это дешевле
				tempPos = targets[i];
				t = Engine.tiles[(int)tempPos.x, (int)tempPos.y] as Unit;
				tempP = t.GetMyPriorityForHeal();
				if (bestP < tempP) {
					activeTarget = t;
					bestPos = tempPos;
					bestP = tempP;
				}
			}
			fromUnit.AttackEffectPosition = bestPos;
			return new List<Unit> { activeTarget };
		}
	}
	/// <summary>
	/// Heal score maxLife / life: full health gives 1, half gives 2, and a selected damaged unit
	/// gets 20 more. Life 0 gives infinity.
	/// </summary>
	float GetMyPriorityForHeal() {
		float p = maxLife / life;
		if (isSelect && p > 1) { // Поощряем юиты игрока указывать на выделенный юнит
			p += 20;
		}
		return p;
	}
	/// <summary>
	/// Атака в 5 клеток - крест
	/// </summary>
	static List<Unit> STCross5(Unit fromUnit) {
		// Tries every cell in range as the centre of a plus of five cells and sums the scores of
		// the valid targets in it. The best sum must be above 0, so when no plus scores above 0
		// the list comes back empty.
		List<Unit> activeTarget = new List<Unit>(5);
		float best = 0, tempP;
		Tile activeObj;
		List<Unit> tempTargets = new List<Unit>(5);
		Vector2 tempPoint;
		for (int tempX = Math.Max(1, fromUnit.x - fromUnit.hitRange); tempX <= Math.Min(Engine.activeObject.width, fromUnit.x + fromUnit.hitRange); tempX++) {
			for (int tempZ = Math.Max(1, fromUnit.z - fromUnit.hitRange); tempZ <= Math.Min(Engine.activeObject.height, fromUnit.z + fromUnit.hitRange); tempZ++) {
				tempTargets.Clear();
				tempP = 0;
				tempPoint = new Vector2(tempX, tempZ);

				activeObj = Engine.tiles[tempX, tempZ];
				if (fromUnit.CheckTargetCommand(activeObj)) {
					tempTargets.Add(activeObj as Unit);
					tempP += (activeObj as Unit).GetMyPriorityForTarget(fromUnit, tempPoint);
				}
				// Neighbours of a centre on the edge of the range are read one cell outside
				// 1..width and 1..height, so Engine.tiles must extend that far.
				activeObj = Engine.tiles[tempX + 1, tempZ];
				if (fromUnit.CheckTargetCommand(activeObj)) {
					tempTargets.Add(activeObj as Unit);
					tempP += (activeObj as Unit).GetMyPriorityForTarget(fromUnit, tempPoint);
				}
				activeObj = Engine.tiles[tempX - 1, tempZ];
				if (fromUnit.CheckTargetCommand(activeObj)) {
					tempTargets.Add(activeObj as Unit);
					tempP += (activeObj as Unit).GetMyPriorityForTarget(fromUnit, tempPoint);
				}
				activeObj = Engine.tiles[tempX, tempZ + 1];
				if (fromUnit.CheckTargetCommand(activeObj)) {
					tempTargets.Add(activeObj as Unit);
					tempP += (activeObj as Unit).GetMyPriorityForTarget(fromUnit, tempPoint);
				}
				activeObj = Engine.tiles[tempX, tempZ - 1];
				if (fromUnit.CheckTargetCommand(activeObj)) {
					tempTargets.Add(activeObj as Unit);
					tempP += (activeObj as Unit).GetMyPriorityForTarget(fromUnit, tempPoint);
				}
				if (tempP > best) {
					activeTarget.Clear();
					activeTarget.AddRange(tempTargets);
					best = tempP;
					fromUnit.AttackEffectPosition = tempPoint;
				}
			}
		}
		return activeTarget;
	}
	/// <summary>
	/// Атака в 9 клеток - квадрат
	/// </summary>
	static List<Unit> STExplosion9(Unit fromUnit) {
		// Like STCross5 but with the 3 by 3 block around each centre, clipped to the board; the
		// winning block's list is kept as it is.
		List<Unit> activeTarget = new List<Unit>(9);
		float best = 0;
		Tile activeObj;
		int count = 0;
		List<Unit> tempTargets;
		float tempP;
		Vector2 attackPoint;
		for (int tempX = Math.Max(1, fromUnit.x - fromUnit.hitRange); tempX <= Math.Min(Engine.activeObject.width, fromUnit.x + fromUnit.hitRange); tempX++) {
			for (int tempZ = Math.Max(1, fromUnit.z - fromUnit.hitRange); tempZ <= Math.Min(Engine.activeObject.height, fromUnit.z + fromUnit.hitRange); tempZ++) {
				count++;
				tempTargets = new List<Unit>(9);
				tempP = 0;
				attackPoint = new Vector2(tempX, tempZ);
				for (int tempX1 = Mathf.Max(1, tempX - 1); tempX1 <= Mathf.Min(Engine.activeObject.width, tempX + 1); tempX1++) {
					for (int tempZ1 = Math.Max(1, tempZ - 1); tempZ1 <= Math.Min(Engine.activeObject.height, tempZ + 1); tempZ1++) {
						activeObj = Engine.tiles[tempX1, tempZ1];
						if (fromUnit.CheckTargetCommand(activeObj)) {
							tempTargets.Add(activeObj as Unit);
							tempP += (activeObj as Unit).GetMyPriorityForTarget(fromUnit, attackPoint);
						}
					}
				}
				if (tempP > best) {
					activeTarget = tempTargets;
					best = tempP;
					fromUnit.AttackEffectPosition = attackPoint;
				}
			}
		}
		return activeTarget;
	}


	// Атака в четыре стороны
	static List<Unit> STAllAround(Unit fromUnit) {
		// Every valid target in the square range is hit; the effect is centred on the unit.
		List<Unit> activeTarget = new List<Unit>();
		Tile activeObj;

		int max = Math.Min(Engine.activeObject.width, fromUnit.x + fromUnit.hitRange);
		int maxZ = Math.Min(Engine.activeObject.height, fromUnit.z + fromUnit.hitRange);

		for (int tempX = System.Math.Max(1, fromUnit.x - fromUnit.hitRange); tempX <= max; tempX++) {
			for (int tempZ = System.Math.Max(1, fromUnit.z - fromUnit.hitRange); tempZ <= maxZ; tempZ++) {
				activeObj = Engine.tiles[tempX, tempZ];
				if (fromUnit.CheckTargetCommand(activeObj)) {
					activeTarget.Add(activeObj as Unit);
				}
			}
		}
		fromUnit.AttackEffectPosition = fromUnit.pos;
		return activeTarget;
	}

	/// <summary>
	/// Checks lines of up to hitRange cells in each of the eight directions, scoring each against
	/// the unit's own cell, and keeps the line with the highest sum above 0. The dx = dz = 0 pass
	/// only looks at the unit's own cell, which never passes CheckTargetCommand.
	/// </summary>
	static List<Unit> STLine(Unit fromUnit) {
		List<Unit> activeTarget = new List<Unit>(2);
		float best = 0, tempP;
		List<Unit> tempTargets;

		Tile t;
		int startX = fromUnit.x, startZ = fromUnit.z;
		Vector2 attackPoint;
		for (int dx = -1; dx <= 1; dx++) {
			for (int dz = -1; dz <= 1; dz++) {
				tempTargets = new List<Unit>();
				tempP = 0;
				attackPoint = new Vector2(startX, startZ);
				int maxForCheck = fromUnit.hitRange;
				if (dx != 0) {
					// Line length is clipped to the board: from startX 2 going left with hitRange
					// 3, Clamp(-3, -1, width - 2) = -1, times dx gives 1, so one cell is checked.
					// Diagonals clip on x first and then on z.
					maxForCheck = Mathf.Clamp(dx * maxForCheck, 1 - startX, Engine.activeObject.width - startX) * dx;
				}
				if (dz != 0) {
					maxForCheck = Mathf.Clamp(dz * maxForCheck, 1 - startZ, Engine.activeObject.height - startZ) * dz;
				}
				for (int m = maxForCheck; m > 0; m--) {
					t = Engine.tiles[startX + dx * m, startZ + dz * m];
					if (fromUnit.CheckTargetCommand(t)) {
						tempTargets.Add(t as Unit);
						tempP += (t as Unit).GetMyPriorityForTarget(fromUnit, attackPoint);
					}
				}
				if (tempP > best) {
					activeTarget = tempTargets;
					best = tempP;
					// The effect is aimed at the far end of the chosen line.
					fromUnit.AttackEffectPosition = attackPoint + new Vector2(dx * maxForCheck, dz * maxForCheck);  //  Эффект смещен в сторону точки куда стрельнули
				}
			}
		}
		return activeTarget;
	}
	// атака юнита в две клетки
	static List<Unit> STSlash2(Unit fromUnit) {
		// Tests each pair of neighbouring cells around the unit, going round circular: the pair
		// (0, 1) first, then (i - 1, i) for i from 2 to 8, where index 8 repeats index 0 and
		// closes the ring, eight pairs in all. Each cell is checked once and carried into the next
		// pair. A later pair must score strictly more to replace an earlier one; the effect is
		// aimed at the second cell of the pair.
		int tempX = fromUnit.x, tempZ = fromUnit.z;
		Tile activeObj;
		List<Unit> AttackUnit = new List<Unit>(2), dirTargets = new List<Unit>();
		float priorityDir, curPriorityDir = 0;
		activeObj = Engine.tiles[(int)circular[0].x + tempX, (int)circular[0].y + tempZ];
		Unit U1;
		if (fromUnit.CheckTargetCommand(activeObj)) {
			U1 = activeObj as Unit;
			AttackUnit.Add(U1);
			curPriorityDir += U1.GetMyPriorityForTarget(fromUnit, fromUnit.pos);
		} else {
			U1 = null;
		}

		activeObj = Engine.tiles[(int)circular[1].x + tempX, (int)circular[1].y + tempZ];
		Unit U2;
		if (fromUnit.CheckTargetCommand(activeObj)) {
			U2 = activeObj as Unit;
			AttackUnit.Add(U2);
			curPriorityDir += U2.GetMyPriorityForTarget(fromUnit, fromUnit.pos);
		} else {
			U2 = null;
		}
		fromUnit.AttackEffectPosition = circular[1] + fromUnit.pos;
		for (int i = 2; i < 9; i++) {
			dirTargets = new List<Unit>(2);
			priorityDir = 0;
			U1 = U2;
			if (U1 != null) {
				dirTargets.Add(U1);
				priorityDir += U1.GetMyPriorityForTarget(fromUnit, fromUnit.pos);
			}
			activeObj = Engine.tiles[(int)circular[i].x + tempX, (int)circular[i].y + tempZ];
			if (fromUnit.CheckTargetCommand(activeObj)) {
				U2 = activeObj as Unit;
				dirTargets.Add(U2);
				priorityDir += U2.GetMyPriorityForTarget(fromUnit, fromUnit.pos);
			} else {
				U2 = null;
			}
			if (priorityDir > curPriorityDir) {
				AttackUnit = dirTargets;
				curPriorityDir = priorityDir;
				fromUnit.AttackEffectPosition = circular[i] + fromUnit.pos;
			}
		}
		return AttackUnit;
	}
	/// <summary>
	/// Same pair search, plus the unit itself whenever it is below full health.
	/// </summary>
	static List<Unit> STHealSlash2(Unit fromUnit) {
		List<Unit> targets = STSlash2(fromUnit);
		if (fromUnit.lifePart < 1) {
			targets.Add(fromUnit);
		}
		return targets;
	}
	/// <summary>
	/// Same ring walk with three neighbouring cells: the triple (0, 1, 2), then (i - 2, i - 1, i)
	/// for i from 3 to 9, eight triples in all; the effect is aimed at the middle cell.
	/// </summary>
	static List<Unit> STSlash3(Unit fromUnit) {
		int tempX = fromUnit.x, tempZ = fromUnit.z;
		List<Unit> AttackUnit = new List<Unit>(3);
		Tile activeObj;
		float priorityDir;

		float curPriorityDir = 0;
		List<Unit> dirTargets = new List<Unit>(3);
		activeObj = Engine.tiles[(int)circular[0].x + tempX, (int)circular[0].y + tempZ];
		Unit U3;
		if (fromUnit.CheckTargetCommand(activeObj)) {
			U3 = activeObj as Unit;
			AttackUnit.Add(U3);
			curPriorityDir += U3.GetMyPriorityForTarget(fromUnit, fromUnit.pos);
		} else {
			U3 = null;
		}

		activeObj = Engine.tiles[(int)circular[1].x + tempX, (int)circular[1].y + tempZ];
		Unit U1;
		if (fromUnit.CheckTargetCommand(activeObj)) {
			U1 = activeObj as Unit;
			AttackUnit.Add(U1);
			curPriorityDir += U1.GetMyPriorityForTarget(fromUnit, fromUnit.pos);
		} else {
			U1 = null;
		}
		activeObj = Engine.tiles[(int)circular[2].x + tempX, (int)circular[2].y + tempZ];
		Unit U2;
		if (fromUnit.CheckTargetCommand(activeObj)) {
			U2 = activeObj as Unit;
			AttackUnit.Add(U2);
			curPriorityDir += U2.GetMyPriorityForTarget(fromUnit, fromUnit.pos);
		} else {
			U2 = null;
		}

		fromUnit.AttackEffectPosition = circular[1] + fromUnit.pos;
		for (int i = 3; i < 10; i++) {
			dirTargets = new List<Unit>();
			priorityDir = 0;
			U3 = U1;
			U1 = U2;
			if (U3 != null) {
				dirTargets.Add(U3);
				priorityDir += U3.GetMyPriorityForTarget(fromUnit, fromUnit.pos);
			}
			if (U1 != null) {
				dirTargets.Add(U1);
				priorityDir += U1.GetMyPriorityForTarget(fromUnit, fromUnit.pos);
			}
			activeObj = Engine.tiles[(int)circular[i].x + tempX, (int)circular[i].y + tempZ];
			if (fromUnit.CheckTargetCommand(activeObj)) {
				U2 = activeObj as Unit;
				dirTargets.Add(U2);
				priorityDir += U2.GetMyPriorityForTarget(fromUnit, fromUnit.pos);
			} else {
				U2 = null;
			}
			if (priorityDir > curPriorityDir) {
				AttackUnit = dirTargets;
				curPriorityDir = priorityDir;
				fromUnit.AttackEffectPosition = circular[i - 1] + fromUnit.pos;
			}
		}

		return AttackUnit;
	}

	/// <summary>
	/// Нужно для различных дальних юнитов, имеющих в зоне атаки комбинированну как строевую так и укол (Пример - защитник сфера, в зоне атаки содержится и дальняя - которая используется чаще), чтобы использовать дальнюю
	/// </summary>
	static List<Unit> STForwardLineRange(Unit fromUnit) {
		// Takes every valid target on the line along Engine.forwardDirection within hitRange,
		// clipped to the board, farthest first; the effect is aimed one cell ahead.
		List<Unit> activeTarget = new List<Unit>();
		Tile t;
		int dx = (int)Engine.forwardDirection.x, dz = (int)Engine.forwardDirection.z;
		int startX = fromUnit.x, startZ = fromUnit.z;
		int maxD = fromUnit.hitRange;
		if (dx != 0) {
			maxD = Mathf.Clamp(dx * maxD, 1 - startX, Engine.activeObject.width - startX) * dx;
		}
		if (dz != 0) {
			maxD = Mathf.Clamp(dz * maxD, 1 - startZ, Engine.activeObject.height - startZ) * dz;
		}
		for (int i = maxD; i > 0; i--) {
			t = Engine.tiles[startX + dx * i, startZ + dz * i];
			if (fromUnit.CheckTargetCommand(t)) {
				activeTarget.Add(t as Unit);
			}
		}
		fromUnit.AttackEffectPosition = new Vector2(startX + dx, startZ + dz);
		return activeTarget;
	}
	/// <summary>
	/// Of that forward line, keeps only the target with the highest initiative and aims the effect
	/// at it.
	/// </summary>
	static List<Unit> STForwardPointInitiative(Unit fromUnit) {
		List<Unit> activeTarget = STForwardLineRange(fromUnit);
		if (activeTarget.Count > 0) {
			Unit target = activeTarget[0];
			for (int i = activeTarget.Count - 1; i > 0; i--) {
				if (activeTarget[i].initiative > target.initiative) {
					target = activeTarget[i];
				}
			}
			activeTarget = new List<Unit>();
			activeTarget.Add(target);
			fromUnit.AttackEffectPosition = target.pos;
		}
		return activeTarget;
	}
	/// <summary>
	/// Scans the forward line from the far end toward the unit and stops at the first valid target,
	/// so it hits the farthest valid target in range. Teams for which team &amp; (None | Player) is
	/// 0 look the opposite way.
	/// </summary>
	static List<Unit> STForwardPointFirst(Unit fromUnit) {
		List<Unit> activeTarget = new List<Unit>();
		Tile t;
		int dx = (int)Engine.forwardDirection.x, dz = (int)Engine.forwardDirection.z;
		if ((fromUnit.team & (TeamTypes.None | TeamTypes.Player)) == 0) {
			dz = -dz;
			dx = -dx;
		}
		int startX = fromUnit.x, startZ = fromUnit.z;
		int maxD = fromUnit.hitRange;
		if (dx != 0) {
			maxD = Mathf.Clamp(dx * maxD, 1 - startX, Engine.activeObject.width - startX) * dx;
		}
		if (dz != 0) {
			maxD = Mathf.Clamp(dz * maxD, 1 - startZ, Engine.activeObject.height - startZ) * dz;
		}
		for (int i = maxD; i > 0; i--) {
			t = Engine.tiles[startX + dx * i, startZ + dz * i];
			if (fromUnit.CheckTargetCommand(t)) {
				activeTarget.Add(t as Unit);
				fromUnit.AttackEffectPosition = t.pos;
				break;
			}
		}
		return activeTarget;
	}

	/// <summary>
	/// Routes to the instance hook, so a boss subclass can choose its own targets.
	/// </summary>
	static List<Unit> STCustomForBoss(Unit fromUnit) { return fromUnit.STBossCustom(); }
	/// <summary>
	/// Default hook: no targets, effect centred on the unit.
	/// </summary>
	protected virtual List<Unit> STBossCustom() {
		AttackEffectPosition = new Vector2(transform.position.x, transform.position.z); // По центру атакующего юнита
		return new List<Unit>();
	}
	/// <summary>
	/// Поиск юнита в зоне атаки для атакующего БОЛЬШОГО юнита
	/// </summary>
	static List<Unit> STPointForBig(Unit fromUnit) {
		// Large-unit version of STPoint: the range grows by width - 1 and height - 1 past x, z to
		// cover the footprint, and distance is scored from a point shifted back by half the
		// footprint, so for a 2 by 2 unit cell (7, 4) is scored from (6, 3). Other units get an
		// empty list.
		if (!(fromUnit is BigUnit)) {
			print("Неправильный тип атаки для " + fromUnit.name + "! Этот тип используется только для больших юнитов.");
			return new List<Unit>();
		}
		int xd = (fromUnit as BigUnit).unitWidth - 1, zd = (fromUnit as BigUnit).unitHeight - 1;
		List<Unit> activeTarget = new List<Unit>();
		float best = float.MinValue, tempP;
		for (int tempX = Math.Max(1, fromUnit.x - fromUnit.hitRange); tempX <= Math.Min(Engine.activeObject.width, fromUnit.x + fromUnit.hitRange + xd); tempX++) {
			for (int tempZ = Math.Max(1, fromUnit.z - fromUnit.hitRange); tempZ <= Math.Min(Engine.activeObject.height, fromUnit.z + fromUnit.hitRange + zd); tempZ++) {
				Tile activeObj = Engine.tiles[tempX, tempZ];
				Vector2 attackPoint = new Vector2(tempX - (xd + 1) * 0.5f, tempZ - (zd + 1) * 0.5f);
				if (fromUnit.CheckTargetCommand(activeObj)) {
					tempP = (activeObj as Unit).GetMyPriorityForTarget(fromUnit, attackPoint);
					if (tempP > best) {
						activeTarget = new List<Unit> { activeObj as Unit };
						best = tempP;
						fromUnit.AttackEffectPosition = new Vector2(tempX, tempZ);
					}
				}
			}
		}
		return activeTarget;
	}
	/// <summary>
	/// Large-unit heal: the highest heal score among valid targets in the extended range.
	/// </summary>
	static List<Unit> STHealPointForBig(Unit fromUnit) {
		if (!(fromUnit is BigUnit)) {
			print("Неправильный тип атаки для " + fromUnit.name + "! Этот тип используется только для больших юнитов.");
			return new List<Unit>();
		}
		int xd = (fromUnit as BigUnit).unitWidth - 1, zd = (fromUnit as BigUnit).unitHeight - 1;
		List<Unit> activeTarget = new List<Unit>();
		float best = float.MinValue, tempP;
		for (int tempX = Math.Max(1, fromUnit.x - fromUnit.hitRange); tempX <= Math.Min(Engine.activeObject.width, fromUnit.x + fromUnit.hitRange + xd); tempX++) {
			for (int tempZ = Math.Max(1, fromUnit.z - fromUnit.hitRange); tempZ <= Math.Min(Engine.activeObject.height, fromUnit.z + fromUnit.hitRange + zd); tempZ++) {
				Tile activeObj = Engine.tiles[tempX, tempZ];
				if (fromUnit.CheckTargetCommand(activeObj)) {
					tempP = (activeObj as Unit).GetMyPriorityForHeal();
					if (tempP > best) {
						activeTarget = new List<Unit> { activeObj as Unit };
						best = tempP;
						fromUnit.AttackEffectPosition = new Vector2(tempX, tempZ);
					}
				}
			}
		}
		return activeTarget;
	}
	// Атака в 4 направлениях
	static List<Unit> STAllForBig(Unit fromUnit) {
		// Every valid target in the range extended by the footprint; the effect is centred on the
		// unit.
		if (!(fromUnit is BigUnit)) {
			print("Неправильный тип атаки для " + fromUnit.name + "! Этот тип используется только для больших юнитов.");
			return new List<Unit>();
		}
		int xd = (fromUnit as BigUnit).unitWidth - 1, zd = (fromUnit as BigUnit).unitHeight - 1;
		List<Unit> activeTarget = new List<Unit>();

		int max = Math.Min(Engine.activeObject.width, fromUnit.x + fromUnit.hitRange + xd);
		int maxZ = Math.Min(Engine.activeObject.height, fromUnit.z + fromUnit.hitRange + zd);

		for (int tempX = System.Math.Max(1, fromUnit.x - fromUnit.hitRange); tempX <= max; tempX++) {
			for (int tempZ = System.Math.Max(1, fromUnit.z - fromUnit.hitRange); tempZ <= maxZ; tempZ++) {
				Tile activeObj = Engine.tiles[tempX, tempZ];
				if (fromUnit.CheckTargetCommand(activeObj)) {
					activeTarget.Add(activeObj as Unit);
				}
			}
		}
		Vector3 center = fromUnit.unitCenter;
		fromUnit.AttackEffectPosition = new Vector2(center.x, center.z);
		return activeTarget;
	}
	/// <summary>
	/// Large-unit line attack: casts lines of hitRange cells from every edge cell outward, then
	/// diagonals from the edges, scores each with UpdateTargets and keeps the best. A 2 by 2 unit
	/// tries 4 + 4 + 8 + 4 = 20 lines.
	/// </summary>
	static List<Unit> STLineForBig(Unit fromUnit) {
		if (!(fromUnit is BigUnit)) {
			print("Неправильный тип атаки для " + fromUnit.name + "! Этот тип используется только для больших юнитов.");
			return new List<Unit>();
		}
		int xd = (fromUnit as BigUnit).unitWidth, zd = (fromUnit as BigUnit).unitHeight;
		int dist = fromUnit.hitRange;
		List<Unit> targets = new List<Unit>(dist);
		List<Unit> tempTargets = new List<Unit>(dist);
		float currentPriority = float.MinValue, tempPriority;

		List<Tile> tempTiles = new List<Tile>(dist);
		int startZ = fromUnit.z, startX = fromUnit.x;
		Vector2 attackPos = new Vector2(), effectPos = new Vector2();
		// Shares tempTiles, attackPos, effectPos and the best score with the loops by closure
		// capture and returns 0 only to fit Func<float>. The best starts at float.MinValue, so the
		// first line tried wins even with no targets.
		Func<float> UpdateTargets = () => {
			tempPriority = 0;
			tempTargets.Clear();
			foreach (Tile t in tempTiles) {
				if (fromUnit.CheckTargetCommand(t)) {
					tempPriority += (t as Unit).GetMyPriorityForTarget(fromUnit, attackPos);
					tempTargets.Add(t as Unit);
				}
			}
			if (currentPriority < tempPriority) {
				currentPriority = tempPriority;
				targets.Clear();
				targets.AddRange(tempTargets);
				fromUnit.AttackEffectPosition = effectPos;
			}
			return 0;
		};

		// Columns of the footprint: one line toward -z starting just before startZ and one toward
		// +z starting at startZ + zd.
		for (int i = 0; i < xd; i++) {
			tempTiles = GetLineFromTo(startX + i, startZ - 1, 0, -1, dist);
			attackPos.Set(startX + i, startZ);
			effectPos.Set(startX + i, startZ - dist);
			UpdateTargets();
			tempTiles = GetLineFromTo(startX + i, startZ + zd, 0, 1, dist);
			attackPos.Set(startX + i, startZ + zd - 1);
			effectPos.Set(startX + i, startZ + zd - 1 + dist);
			UpdateTargets();
		}

		// Rows of the footprint: lines toward -x and +x.
		for (int i = 0; i < zd; i++) {
			tempTiles = GetLineFromTo(startX - 1, startZ + i, -1, 0, dist);
			attackPos.Set(startX, startZ + i);
			effectPos.Set(startX - dist, startZ + i);
			UpdateTargets();
			tempTiles = GetLineFromTo(startX + xd, startZ + i, 1, 0, dist);
			attackPos.Set(startX + xd - 1, startZ + i);
			effectPos.Set(startX + xd - 1 + dist, startZ + i);
			UpdateTargets();
		}
		// Diagonals starting along the -z and +z edges.
		for (int i = 0; i < xd; i++) {
			tempTiles = GetLineFromTo(startX - 1 + i, startZ - 1, -1, -1, dist);
			attackPos.Set(startX + i, startZ);
			effectPos.Set(startX + i - dist, startZ - dist);
			UpdateTargets();
			tempTiles = GetLineFromTo(startX + xd - i, startZ - 1, 1, -1, dist);
			attackPos.Set(startX + xd - 1 - i, startZ);
			effectPos.Set(startX + xd - 1 - i + dist, startZ - dist);
			UpdateTargets();
			tempTiles = GetLineFromTo(startX - 1 + i, startZ + zd, -1, 1, dist);
			attackPos.Set(startX + i, startZ + zd - 1);
			effectPos.Set(startX + i - dist, startZ + zd - 1 + dist);
			UpdateTargets();
			tempTiles = GetLineFromTo(startX + xd - i, startZ + zd, 1, 1, dist);
			attackPos.Set(startX + xd - 1 - i, startZ + zd - 1);
			effectPos.Set(startX + xd - 1 - i + dist, startZ + zd - 1 + dist);
			UpdateTargets();
		}
		// Diagonals starting along the -x and +x edges, from i = 1 since i = 0 repeats the corners
		// above.
		for (int i = 1; i < zd; i++) {
			tempTiles = GetLineFromTo(startX - 1, startZ - 1 + i, -1, -1, dist);
			attackPos.Set(startX, startZ + i);
			effectPos.Set(startX - dist, startZ + i - dist);
			UpdateTargets();
			tempTiles = GetLineFromTo(startX + xd, startZ - 1 + i, 1, -1, dist);
			attackPos.Set(startX + xd - 1, startZ + i);
			effectPos.Set(startX + xd - 1 + dist, startZ + i - dist);
			UpdateTargets();
			tempTiles = GetLineFromTo(startX - 1, startZ + zd - i, -1, 1, dist);
			attackPos.Set(startX, startZ + zd - 1 - i);
			effectPos.Set(startX - dist, startZ + zd - 1 - i + dist);
			UpdateTargets();
			tempTiles = GetLineFromTo(startX + xd, startZ + zd - i, 1, 1, dist);
			attackPos.Set(startX + xd - 1, startZ + zd - 1 - i);
			effectPos.Set(startX + xd - 1 + dist, startZ + zd - 1 - i + dist);
			UpdateTargets();
		}
		return targets;
	}
	/// <summary>
	/// Draws three times at random from all valid active units; repeats are skipped, so one to
	/// three distinct targets result, or none without valid ones.
	/// </summary>
	static List<Unit> STX3PointForBig(Unit fromUnit) {
		if (!(fromUnit is BigUnit)) {
			print("Неправильный тип атаки для " + fromUnit.name + "! Этот тип используется только для больших юнитов.");
			return new List<Unit>();
		}
		List<Unit> targets = new List<Unit>();
		List<Unit> tempTargets = new List<Unit>();
		foreach (Unit t in Engine.activeUnits) {
			if (fromUnit.CheckTargetCommand(t)) {
				tempTargets.Add(t);
			}
		}
		if (tempTargets.Count > 0) {
			Unit unitForAttack;
			for (int i = 0; i < 3; i++) {
				unitForAttack = tempTargets[UnityEngine.Random.Range(0, tempTargets.Count)];
				if (!targets.Contains(unitForAttack)) {
					targets.Add(unitForAttack);
				}
			}
		}
		Vector3 center = fromUnit.unitCenter;
		fromUnit.AttackEffectPosition = new Vector2(center.x, center.z);
		return targets;
	}
	// Атака в 5 клеток - крест
	static List<Unit> STCross5ForBig(Unit fromUnit) {
		// Large-unit STCross5 over the range extended by the footprint.
		if (!(fromUnit is BigUnit)) {
			print("Неправильный тип атаки для " + fromUnit.name + "! Этот тип используется только для больших юнитов.");
			return new List<Unit>();
		}
		int xd = (fromUnit as BigUnit).unitWidth - 1, zd = (fromUnit as BigUnit).unitHeight - 1;
		List<Unit> activeTarget = new List<Unit>(5);
		List<Unit> tempTargets = new List<Unit>(5);
		float best = 0;
		float tempP;
		Vector2 attackPoint;
		for (int tempX = Math.Max(1, fromUnit.x - fromUnit.hitRange); tempX <= Math.Min(Engine.activeObject.width, fromUnit.x + fromUnit.hitRange + xd); tempX++) {
			for (int tempZ = Math.Max(1, fromUnit.z - fromUnit.hitRange); tempZ <= Math.Min(Engine.activeObject.height, fromUnit.z + fromUnit.hitRange + zd); tempZ++) {
				tempTargets.Clear();
				tempP = 0;
				attackPoint = new Vector2(tempX, tempZ);
				Tile activeObj = Engine.tiles[tempX, tempZ];
				if (fromUnit.CheckTargetCommand(activeObj)) {
					tempTargets.Add(activeObj as Unit);
					tempP += (activeObj as Unit).GetMyPriorityForTarget(fromUnit, attackPoint);
				}
				activeObj = Engine.tiles[tempX + 1, tempZ];
				if (fromUnit.CheckTargetCommand(activeObj)) {
					tempTargets.Add(activeObj as Unit);
					tempP += (activeObj as Unit).GetMyPriorityForTarget(fromUnit, attackPoint);
				}
				activeObj = Engine.tiles[tempX - 1, tempZ];
				if (fromUnit.CheckTargetCommand(activeObj)) {
					tempTargets.Add(activeObj as Unit);
					tempP += (activeObj as Unit).GetMyPriorityForTarget(fromUnit, attackPoint);
				}
				activeObj = Engine.tiles[tempX, tempZ + 1];
				if (fromUnit.CheckTargetCommand(activeObj)) {
					tempTargets.Add(activeObj as Unit);
					tempP += (activeObj as Unit).GetMyPriorityForTarget(fromUnit, attackPoint);
				}
				activeObj = Engine.tiles[tempX, tempZ - 1];
				if (fromUnit.CheckTargetCommand(activeObj)) {
					tempTargets.Add(activeObj as Unit);
					tempP += (activeObj as Unit).GetMyPriorityForTarget(fromUnit, attackPoint);
				}
				if (tempP > best) {
					activeTarget.Clear();
					activeTarget.AddRange(tempTargets);
					best = tempP;
					fromUnit.AttackEffectPosition = attackPoint;
				}
			}
		}
		return activeTarget;
	}

	/// <summary>
	/// Collects up to length tiles from (fromX, fromZ) stepping by dx, dz. When fromX is outside
	/// 1..Engine.activeRect.xMax the loop continues without stepping, so every remaining step is
	/// skipped too: a line starting at x 0 comes back empty. fromZ is not range-checked here.
	/// </summary>
	static List<Tile> GetLineFromTo(int fromX, int fromZ, int dx, int dz, int length) {
		List<Tile> ret = new List<Tile>(length);
		int maxPos = (int)Engine.activeRect.xMax;
		for (int i = 0; i < length; i++) {
			if (fromX < 1 || fromX > maxPos) {
				continue;
			}
			ret.Add(Engine.tiles[fromX, fromZ]);
			fromX += dx;
			fromZ += dz;
		}
		return ret;
	}

	/// <summary>
	/// Clears targets, refills them with the tiles that pass CheckTargetCommand and adds their
	/// scores onto float.MinValue.
	/// </summary>
	static float GetPriorityUpdateTargets(Unit fromUnit, List<Unit> targets, List<Tile> tiles, Vector2 attackPos) {
		float tempP = float.MinValue;
		targets.Clear();
		foreach (Tile t in tiles) {
			if (fromUnit.CheckTargetCommand(t)) {
				tempP += (t as Unit).GetMyPriorityForTarget(fromUnit, attackPos);
				targets.Add(t as Unit);
			}
		}
		return tempP;
	}
	#endregion

	#region AI юнитов. Возвращают время на выполнение действия
	/// <summary>
	/// Routine for player and captured units: no move, no time.
	/// </summary>
	static float AINoAction(Unit unit) {
		return 0;
	}
	// Случайный шаг с вероятностью 50%
	static float AINone(Unit unit) {
		// Half the time takes one random step, x from -1 to 1 and z from -1 to 0, since
		// Random.Range with ints excludes the upper bound. A zero step finds the unit's own cell
		// taken, so Move returns 0.
		if (UnityEngine.Random.Range(0, 2) > 0) {
			unit.StartCoroutine(Engine.CheckUnitActiveState(unit));
			return unit.Move(new Vector3(UnityEngine.Random.Range(-1, 2), 0, UnityEngine.Random.Range(-1, 1)));
		}
		return 0;
	}
	// Движение вперед, при занятой клетке - в обход
	static float AIMoveForward(Unit unit) {
		// Steps against Engine.forwardDirection; when the cell straight ahead is taken it tries +x
		// diagonally, and otherwise -x, leaving Move to refuse a taken cell.
		Vector3 direction = -Engine.forwardDirection;
		Vector2 unitPos = unit.pos;
		float time = 0;
		if (Engine.tiles[(int)unitPos.x, (int)(unitPos.y + direction.z)] == null) {
			time = unit.Move(direction);
		} else if (Engine.tiles[(int)(unitPos.x + 1), (int)(unitPos.y + direction.z)] == null) {
			direction.x = 1;
			time = unit.Move(direction);
		} else {
			direction.x = -1;
			time = unit.Move(direction);
		}
		unit.StartCoroutine(Engine.CheckUnitActiveState(unit));
		return time;
	}
	// Стоит на месте пока здоровье не упадет ниже половины
	static float AIHoldPosition(Unit unit) {
		// Holds until below half health, then takes a random step with x from -1 to 1 and z 0 or
		// 1.
		if (unit.life < 0.5f * unit.maxLife) {
			return unit.Move(new Vector3(UnityEngine.Random.Range(-1, 2), 0, UnityEngine.Random.Range(0, 2)));
		}
		return 0;
	}
	/// <summary>
	/// Steps toward the active hero. x follows the sign of the gap; Mathf.Sign(0) is 1, so a zero
	/// gap becomes 1 or -1 at random. When the y gap is negative and larger than the x gap, the
	/// straight step is tried first; otherwise diagonal, then straight, then sideways only.
	/// </summary>
	static float AIMoveToHero(Unit unit) {
		Vector2 unitPos = unit.pos;
		Vector2 toHero = Hero.activeHero.pos - unitPos;
		Vector3 direction = new Vector3(Mathf.Sign(toHero.x) - (toHero.x == 0 ? 2 * UnityEngine.Random.Range(0, 2) : 0), 0, toHero.y > 0 ? 1 : -1);
		if (-toHero.y > Math.Abs(toHero.x)) {
			if (Engine.tiles[(int)unitPos.x, (int)(unitPos.y + direction.z)] == null) {
				direction.x = 0;
				return unit.Move(direction);
			}
			return unit.Move(direction);
		}
		if (Engine.tiles[(int)(unitPos.x + direction.x), (int)(unitPos.y + direction.z)] == null) {
			return unit.Move(direction);
		}
		if (Engine.tiles[(int)unitPos.x, (int)(unitPos.y + direction.z)] == null) {
			direction.x = 0;
			return unit.Move(direction);
		}
		direction.z = 0;
		return unit.Move(direction);
	}
	static float AIMoveToHeroForBig(Unit unit) {
		return MoveToTargetForBig(unit, Hero.activeHero.transform.position);
	}
	/// <summary>
	/// Large-unit step toward a target. It moves sideways only when the target lies more than half
	/// the width plus one from the centre, 2 for a width of 2. Along z it steps +1 toward a target
	/// ahead; otherwise +1 while pos.y is below Engine.activeObject.z, else -1. The unit must be a
	/// BigUnit.
	/// </summary>
	static float MoveToTargetForBig(Unit unit, Vector3 target) {
		Vector2 unitPos = unit.pos;
		Vector3 toTarget = target - unit.unitCenter;
		float width = (unit as BigUnit).unitWidth;
		float stepX = toTarget.x > width * 0.5f + 1 || toTarget.x < -(width * 0.5f + 1) ? Mathf.Sign(toTarget.x) - (toTarget.x == 0 ? 2 * UnityEngine.Random.Range(0, 2) : 0) : 0;
		float stepZ = toTarget.z > 0 ? 1 : (unitPos.y < Engine.activeObject.z ? 1 : -1);
		Vector3 direction = new Vector3(stepX, 0, stepZ);
		if (-toTarget.z > Math.Abs(toTarget.x)) {
			Debug.Log("z>x");
			if (Engine.tiles[(int)unitPos.x, (int)(unitPos.y + direction.z)] == null) {
				direction.x = 0;
				return unit.Move(direction);
			}
			return unit.Move(direction);
		}
		if (Engine.tiles[(int)(unitPos.x + direction.x), (int)(unitPos.y + direction.z)] == null) {
			return unit.Move(direction);
		}
		if (Engine.tiles[(int)unitPos.x, (int)(unitPos.y + direction.z)] == null) {
			direction.x = 0;
			return unit.Move(direction);
		}
		return unit.Move(direction);
	}
	// Большой юнит идет к случайному юниту игрока, цель меняется каждые 3 хода
	static float AIMoveToRandomForBig(Unit unit) {
		// A new random living player unit is picked when there is none, it is dead, or the turn
		// number is a multiple of 3. The loop expects at least one living unit in
		// Engine.playerUnits.
		if (!unit.lastTarget || unit.lastTarget.life <= 0 || Engine.turnNumber % 3 == 0) {
			do {
				unit.lastTarget = Engine.playerUnits[UnityEngine.Random.Range(0, Engine.playerUnits.Count)];
			} while (unit.lastTarget.life <= 0);
		}
		return MoveToTargetForBig(unit, unit.lastTarget.transform.position);
	}
	/// <summary>
	/// Picks a target as AIMoveToRandomForBig does but moves toward BossDragon.GetBestPos, stopping
	/// within the square root of 0.5, about 0.71, of it; steps use Math.Sign, which gives 0 on a
	/// zero gap.
	/// </summary>
	static float AIDragon(Unit unit) {
		if (Engine.playerUnits.Count == 0) {
			return 0;
		}
		if (!unit.lastTarget || unit.lastTarget.life <= 0 || Engine.turnNumber % 3 == 0) {
			do {
				unit.lastTarget = Engine.playerUnits[UnityEngine.Random.Range(0, Engine.playerUnits.Count)];
			} while (unit.lastTarget.life <= 0);
		}
		if (!(unit is BossDragon)) {
			Debug.LogWarning("AI Dragon use only for BossDragon");
			return 0;
		}
		Vector3 bestPos = (unit as BossDragon).GetBestPos();
		Vector3 toBest = bestPos - unit.transform.position;
		if (toBest.sqrMagnitude < 0.5f) {
			return 0;
		}
		Vector2 unitPos = unit.pos;
		Vector3 direction = new Vector3(Math.Sign(toBest.x), 0, Math.Sign(toBest.z));
		if (-toBest.z > Math.Abs(toBest.x)) {
			Debug.Log("z>x");
			if (Engine.tiles[(int)unitPos.x, (int)(unitPos.y + direction.z)] == null) {
				direction.x = 0;
				return unit.Move(direction);
			}
			return unit.Move(direction);
		}
		if (Engine.tiles[(int)(unitPos.x + direction.x), (int)(unitPos.y + direction.z)] == null) {
			return unit.Move(direction);
		}
		if (Engine.tiles[(int)unitPos.x, (int)(unitPos.y + direction.z)] == null) {
			direction.x = 0;
			return unit.Move(direction);
		}
		return unit.Move(direction);
	}
	// Движение к случайно выбранному юниту игрока
	static float AIAttack(Unit unit) {
		// Keeps a random living player unit as target until it dies; when that target is more than
		// two rows off on the negative side (y gap below -2) it uses AIMoveForward. Otherwise it
		// steps diagonally toward it, then straight, then sideways.
		Vector2 unitPos = unit.pos;
		if (!unit.lastTarget || unit.lastTarget.life <= 0) {
			do {
				unit.lastTarget = Engine.playerUnits[UnityEngine.Random.Range(0, Engine.playerUnits.Count)];
			} while (unit.lastTarget.life <= 0);
		}
		Vector2 toTarget = unit.lastTarget.pos - unitPos;
		if (toTarget.y < -2) {
			return AIMoveForward(unit);
		}
		Vector3 direction = new Vector3(Mathf.Sign(toTarget.x) - (toTarget.x == 0 ? 2 * UnityEngine.Random.Range(0, 2) : 0), 0, toTarget.y > 0 ? 1 : -1);
		if (Engine.tiles[(int)(unitPos.x + direction.x), (int)(unitPos.y + direction.z)] == null) {
			return unit.Move(direction);
		}
		if (Engine.tiles[(int)unitPos.x, (int)(unitPos.y + direction.z)] == null) {
			direction.x = 0;
			return unit.Move(direction);
		}
		direction.z = 0;
		return unit.Move(direction);
	}
	// Стоит на месте если враг в зоне атаки, иначе идет в атаку
	static float AIRangeAttack(Unit unit) {
		// Stays put while any unit of another non-None team stands in rows y - hitRange to y
		// within hitRange columns, clipped to the board: at (5, 8) with range 2 that is columns 3
		// to 7 and rows 6 to 8. Otherwise it acts as AIAttack.
		Vector2 unitPos = unit.pos;
		int minX = unitPos.x - unit.hitRange > 0 ? (int)unitPos.x - unit.hitRange : 1;
		int maxX = unitPos.x + unit.hitRange < Engine.activeObject.width ? (int)unitPos.x + unit.hitRange : Engine.activeObject.width;
		int posZ = (int)unitPos.y;
		Tile t;
		for (int dz = -unit.hitRange; dz <= 0; dz++) {
			for (int tempX = minX; tempX <= maxX; tempX++) {
				t = Engine.tiles[tempX, posZ + dz];
				if (t != null && t.team != unit.team && t.team != TeamTypes.None && t is Unit) {
					return 0;
				}
			}
		}
		return AIAttack(unit);
	}
	// Баффер держится позади союзников
	static float AIBufferAttack(Unit unit) {
		// Stays when the cell at y - 1 is taken. When an ally stands at y - 2 in the same or a
		// side column, it steps to y - 1 next to it; when a diagonal ally stands at y - 1 and the
		// side cell is free, it moves beside it diagonally. Otherwise it heads for the hero.
		Vector2 unitPos = unit.pos;
		if (Engine.tiles[(int)unitPos.x, (int)(unitPos.y - 1)] != null) {
			return 0;
		}
		Tile t = Engine.tiles[(int)unitPos.x, (int)(unitPos.y - 2)];
		if (t != null && t.team == unit.team) {
			return unit.Move(new Vector3(0, 0, -1));
		}
		t = Engine.tiles[(int)(unitPos.x + 1), (int)(unitPos.y - 2)];
		if (t != null && t.team == unit.team) {
			return unit.Move(new Vector3(1, 0, -1));
		}
		t = Engine.tiles[(int)(unitPos.x - 1), (int)(unitPos.y - 2)];
		if (t != null && t.team == unit.team) {
			return unit.Move(new Vector3(-1, 0, -1));
		}
		t = Engine.tiles[(int)(unitPos.x + 1), (int)(unitPos.y - 1)];
		if (Engine.tiles[(int)(unitPos.x + 1), (int)unitPos.y] == null && t != null && t.team == unit.team) {
			return unit.Move(new Vector3(1, 0, -1));
		}
		t = Engine.tiles[(int)(unitPos.x - 1), (int)(unitPos.y - 1)];
		if (Engine.tiles[(int)(unitPos.x - 1), (int)unitPos.y] == null && t != null && t.team == unit.team) {
			return unit.Move(new Vector3(-1, 0, -1));
		}
		return AIMoveToHero(unit);
	}
	/// <summary>
	/// Never moves.
	/// </summary>
	static float AIDoNotMove(Unit unit) {
		return 0;
	}
	// Отступление назад, при занятой клетке - в обход
	static float AIMoveBack(Unit unit) {
		// Mirror of AIMoveForward along +Engine.forwardDirection: straight, then the +x diagonal,
		// then the -x diagonal.
		unit.StartCoroutine(Engine.CheckUnitActiveState(unit));
		Vector3 direction = Engine.forwardDirection;
		Vector2 unitPos = unit.pos;
		if (Engine.tiles[(int)unitPos.x, (int)(unitPos.y + direction.z)] == null) {
			return unit.Move(direction);
		}
		if (Engine.tiles[(int)(unitPos.x + 1), (int)(unitPos.y + direction.z)] == null) {
			direction.x = 1;
			return unit.Move(direction);
		}
		direction.x = -1;
		return unit.Move(direction);
	}
	static float AIRandom(Unit unit) {
		// Half the time takes a random step; when z has reached Engine.activeRect.yMax - 1 the z
		// step is limited to -1 or 0, so it cannot go past that row.
		if (UnityEngine.Random.Range(0, 2) > 0) {
			if (unit.z >= Engine.activeRect.yMax - 1) {
				return unit.Move(new Vector3(UnityEngine.Random.Range(-1, 2), 0, UnityEngine.Random.Range(-1, 1)));
			}
			return unit.Move(new Vector3(UnityEngine.Random.Range(-1, 2), 0, UnityEngine.Random.Range(-1, 2)));
		}
		return 0;
	}
	#endregion

	/// <summary>
	/// Target selector: returns the units to hit and sets AttackEffectPosition on fromUnit.
	/// </summary>
	public delegate List<Unit> STFunction (Unit fromUnit);
	/// <summary>
	/// AI move routine: returns the seconds the move takes, 0 when the unit stays.
	/// </summary>
	public delegate float AIFunction(Unit unit);
}
