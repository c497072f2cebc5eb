/*
 * Holds game-wide tuning values, difficulty-indexed tables and scene asset references, plus
 * settings properties that persist to ClientSQL config when changed. The scene instance registers
 * itself as activeObj in Awake, instantiates the grid, sets the frame rate and shows the arrow
 * cursor. Its Unity callbacks only forward to static delegates (OnAppQuit, OnLvlDestroy, onGUI)
 * that other code can reassign. OnGUI restores the arrow cursor once the engine's control is free
 * and Floor is not holding it.
 */
using UnityEngine;
using System;


public class Global : MonoBehaviour {

	public static Global activeObj;

	public const int ACTIVE_CEILS = 26;//2*MAX_RADIUS+1, for one square - 1 because we don't recalc me cell
	public const int BACK_ACTIVE_CEILS = 3;
	public const int FORWARD_ACTIVE_CEILS = 23;//ACTIVE_CEILS - BACK_ACTIVE_CEILS

	static Renderer gridRender;

	static CursorMode cursorMode = CursorMode.Auto;
	public static VoidFunction OnAppQuit = NoAction;
	public static VoidFunction OnLvlDestroy = NoAction;
	public static float buildVersion = 1.012f;
	
	public static float saveVersion = 1.005f;
	public static float saveItemVersion = 1.002f;
	public static float startVersion = 1.001f;


	public static bool isDemo = true;
	public static bool isDemoDesura = false;
	
	/// <summary>
	/// Read once during static initialisation; the setter keeps this cache and the config in step
	/// and writes even when the value is unchanged.
	/// </summary>
	static string _profile = ClientSQL.GetConfigParam("profile");
	public static string profile
	{
		get
		{
			return _profile;
		}
		set
		{
			_profile = value;
			ClientSQL.SetConfigParam("profile", value);
		}
	}
	
	public static bool isShowGrid
	{
		get
		{
			// gridRender is assigned in Awake, so this property works only after a Global has
			// awoken.
			return gridRender.enabled;
		}
		set
		{
			if(value!=gridRender.enabled)
			{
				gridRender.enabled = value;
				// bool.ToString stores "True" or "False", which Awake compares against "True" when
				// restoring the grid.
				ClientSQL.SetConfigParam("showGrid", value.ToString());
			}
		}
	}
	
	/// <summary>
	/// bool.Parse throws unless the stored value is a boolean string such as "True" or "False".
	/// </summary>
	static bool _isHealthBars = bool.Parse(ClientSQL.GetConfigParam("health_bars"));
	public static bool isHealthBars
	{
		get
		{
			return _isHealthBars;
		}
		set
		{
			if(value!=_isHealthBars)
			{
				_isHealthBars = value;
				ClientSQL.SetConfigParam("health_bars", value.ToString());
			}
		}
	}
	
	public static int qualityLevel
	{
		get
		{
			return QualitySettings.GetQualityLevel();
		}
		set
		{
			if(value!=QualitySettings.GetQualityLevel())
			{
				// Persisted before applying; the true argument lets Unity apply expensive quality
				// changes too.
				ClientSQL.SetConfigParam("graphics", value.ToString());
				QualitySettings.SetQualityLevel(value, true);
			}
		}
	}
	
	/// <summary>
	/// The stored value must be a Languages member name, or Enum.Parse throws.
	/// </summary>
	static Languages _lang = (Languages)Enum.Parse(typeof(Languages), ClientSQL.GetConfigParam("language"));
	public static Languages lang
	{
		get
		{
			return _lang;
		}
		set
		{
			Debug.Log("Change Lang to:" + value.ToString());
			if(_lang!=value)
			{
				ClientSQL.SetConfigParam("language", value.ToString());
				_lang = value;
			}
		}
	}
	
	public static float unitGrainByLevel = 0.0545f;
	public static float unitCostGrainByLevel = 0.19f;
	
	public static float timeToMove = 0.333f;
	
	public static float doubleClickTime = 0.3f;
	public static float doubleClickMinTime = 0.05f;
	
	public static float timeBeforeDrag = 0.2f;
	
	public static float criticalCoef = 2;

	public static float waitForEnemyAttack = 1;
	public static float blinkTime = 0.1f;
	
	////////////////////////////////////////////////////////

	public static DifficultTypes difficultLevel = DifficultTypes.Normal;
	
	
	/// <summary>
	/// Difficulty tables are indexed by the integer value of difficultLevel, so each needs an entry
	/// for every value used.
	/// </summary>
	static float[] unitGainLife_ = new float[] { 0.3f, 0.2f, 0.1f};
    public static float unitGainLife
    {
		get
		{
			return unitGainLife_[(int)difficultLevel];
		}
	}
	
	public static float unitTurnGainLife = 0.1f;
	
	/// <summary>
	/// Example with index 1: regen 5 and after-sell 1 put a FireOfSoul created at forward turn 10
	/// at turn 16.
	/// </summary>
	static int[] fireSoulRegen_ = new int[]{ 3, 5, 8 };
	public static int fireSoulRegen
	{
		get
		{
			return fireSoulRegen_[(int)difficultLevel];
		}
	}

	static int[] fireSoulRegenAfterSell_ = new int[]{ 0, 1, 2 };
	public static int fireSoulRegenAfterSell
	{
		get
		{
			return fireSoulRegenAfterSell_[(int)difficultLevel];
		}
	}

	////////////////////////////////////////////////////////
	
	static int[] expKoefByLevelDiff_ = new int[]{ -8, -5, -2 };
	public static int expKoefByLevelDiff
	{
		get
		{
			return expKoefByLevelDiff_[(int)difficultLevel];
		}
	}
	
	/// <summary>
	/// A public array, so its values can be changed from outside; the property reads the current
	/// entry.
	/// </summary>
	public static int[] captureTurns_ = new int[]{1, 3, 5};
	public static int captureTurns
	{
		get
		{
			return captureTurns_[(int)difficultLevel];
		}
	}

	////////////////////////////////////////////////////////
	
	
	////////////////////////////////////////////////////////
	
	public static VoidFunction onGUI = NoAction;
	
	////////////////////////////////////////////////////////
	
	public Material blinkOnHit;
	public Material blinkOnHeal;
	public Material blinkOnBuff;
	public Material blinkOnCrit;
	
	public Material dragShadow;
	public Material normal3DBack;
	public Material select3DBack;
	
	public GUISkin gameSkin;
	
	////////////////////////////////////////////////////////
	
	public Texture2D curArrow;
	public Texture2D curArrowPressed;
	public Texture2D curArrawBlocked;
	public Texture2D curSelectUnit;
	public Texture2D curSelectCeil;
	
	public Texture2D curArrowPixel;
	public Texture2D curArrowPressedPixel;
	public Texture2D curArrawBlockedPixel;
	public Texture2D curSelectUnitPixel;
	public Texture2D curSelectCeilPixel;
	
	static Texture2D curActive;
	public static Texture2D cursorCurrent
	{
		get
		{
			return curActive;
		}
	}
	
	public Texture texUpgradeArrow;
	
	public Texture texHBBack;
	public Texture texHBFront;
	public Texture texHBEnemy;
	public Texture texHBNetral;
	
	////////////////////////////////////////////////////////
	
	public Transform attackAreaCube;
	public Transform selectEffect;
	public Transform moveArrow;
	public Transform gridPref;
	
	public AudioClip soundLevelUp;
	public Transform effectLevelUp;
	public AudioClip soundUpgrade;
	public Transform effectUpgrade;
	public AudioClip soundCritical;
	public Transform effectCritical;
	
	public AudioClip soundAvoid;
	public Transform effectCapture;
	public AudioClip soundCapture;
	public Transform effectParalize;
	
	public AnimationClip aniAvoid;

    public FireController fireSoul;
    public Transform effectSoulMove;

	void Awake()
	{
		activeObj = this;

		// Spawns the grid prefab at its own transform and keeps the first child's renderer, which
		// isShowGrid toggles.
		gridRender = ((Transform)Instantiate(gridPref, gridPref.transform.position, gridPref.transform.rotation)).GetChild(0).renderer;
		gridRender.enabled = ClientSQL.GetConfigParam("showGrid")=="True";
		if(Application.isEditor)
		{
			Application.targetFrameRate = 10000;
		}
		else
		{
			Application.targetFrameRate = 120;
		}
		Screen.showCursor = true;
		SetCursor(curArrow);
		
	}

	void OnGUI()//Пришлось отказаться от GUI.depth - она работает только с Texture
	{
		// Resets only when another cursor is shown, so SetCursor is not called on every GUI event.
		if(curActive!=curArrow && Engine.IsControllIsFree())
		{
            if ((Floor.instance && !Floor.instance.isControllMy) || Floor.instance == null)
			{
				SetCursor(curArrow);
			}
		}

		onGUI();
	}

	void OnApplicationQuit()
	{
		OnAppQuit();
	}
	

	void OnDisable()
	{
		OnLvlDestroy();
	}

	/// <summary>
	/// Default for the static delegates, so they can be invoked without null checks.
	/// </summary>
	public static void NoAction(){}
	public static bool ConditionAlways()
	{
		return true;
	}
    public string[] KnockoutPhrases;
	
	
	
	////////////////////////////////////////////////////////
	
	public static void SetCursor(Texture2D newCursor)
	{
		// curActive is updated even when the cursor is hidden or locked, so cursorCurrent and
		// OnGUI see the requested cursor; (16,16) is the hotspot.
		curActive = newCursor;
		if(!Screen.lockCursor && Screen.showCursor)Cursor.SetCursor(newCursor, new Vector2(16,16), cursorMode);
	}
}
