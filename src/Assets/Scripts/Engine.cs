/*
 * Runs a turn-based grid battle in which the player's squad moves as a formation up a board, and a
 * window of active cells scrolls forward with it. Input from keys, joystick or drag gestures
 * becomes a direction; player units are sorted so the one leading in that direction moves first.
 * CalcTurn then runs AI moves, after-move callbacks, the engine advance, line triggers and turn
 * effects, and chains each unit's attacks on the TimeLine. When the timeline drains, EndTurnCalc
 * runs queued end-of-turn callbacks, and SaveTurnState snapshots the state to memory, keeping the
 * previous snapshot for undo. Input is read only while both isAction and TimeLine.totalPoints are
 * zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Random = UnityEngine.Random;

public class Engine : MonoBehaviour {
	#region Static & Const ---------------------------------------------- -
	/// <summary>
	/// Number of rows in the player's zone on a normal level. The isBoss setter switches
	/// playerCeils between this and PLAYER_CEILS_BOSS.
	/// </summary>
	public const int PLAYER_CEILS	   = 5;
	private const int PLAYER_CEILS_BOSS = 9;

    /// <summary>
    /// Farthest engine row reached so far. Moving past it adds the gained rows to forwardTurnNumber
    /// and heals player units once per new row. Awake resets it to the current row.
    /// </summary>
    private static int maxZPosition;

	/// <summary>
	/// Captured in Awake. SaveToStream stores the current position minus this value, and OnGameLoad
	/// replays that offset through MoveEngine.
	/// </summary>
	private static Vector3	startPosition;    // Позиция по которой идёт движение колонны в уровне. Сохранено в проекте.
    /// <summary>
    /// Counter of blocking actions. CalcTurn adds one that SaveTurnState releases,
    /// GetControll/FreeControll let other scripts hold input, and LoadGame holds one until the next
    /// scene's Awake resets the counter to 0.
    /// </summary>
    private static int		isAction = 0;
    /// <summary>
    /// Set by LoadGame before the scene reload. The next Awake then schedules OnGameLoad instead of
    /// snapshotting scene lighting, and does not open the beta difficulty menu.
    /// </summary>
    private static bool	    isLevelWasLoaded = false;
    /// <summary>
    /// Team bits that stop the engine advancing. With Player, any described player unit in rows z-1
    /// or z keeps the board from scrolling.
    /// </summary>
    private static TeamTypes commandMask     = TeamTypes.Player;
    /// <summary>
    /// Toggled by LeftAlt or the ShowSpeed button. While on, the GUI numbers units in speedList
    /// order.
    /// </summary>
    private static bool	    showSpeed        = false;
    /// <summary>
    /// Shortest time, in seconds, that a turn keeps input locked. SaveTurnState holds an extra
    /// isAction count until this much time has passed since CalcTurn started.
    /// </summary>
    private static float    minTurnLength    = 0.2f;
    private static float	healthBarWidth   = 60;
    /// <summary>
    /// These strings are used as translation keys. MoveSelection passes a random one through
    /// ClientSQL.GetTranslate when a forward move is refused.
    /// </summary>
    private static string[] noWayMessages   = {"Нет, это не боевой строй а колбаса какая-то!",
                                               "Подтянуть тыл! Четыре ряда максимум!",
                                               "Перестроить отряд! Максимум четыре ряда!",
                                               "Нужно построится более компактно.",
                                               "Это боевой строй или очередь за хлебом?!",
                                               "Таким \"гуськом\" мы далеко не уйдём."};
    /// <summary>
    /// Recomputed in Start and after every turn from the progress of the "Tactic" achievement. It
    /// decides whether the tactic button is drawn and whether StartTacticState does anything.
    /// </summary>
    private static bool     isTacticAvailible   = false;

    /// <summary>
    /// Translated once, at static initialization, and reused by the GUI and save labels.
    /// </summary>
    private static string lng_SAVING    = ClientSQL.GetTranslate("СОХРАНЕНИЕ");
    private static string lng_CHECKPOINT= ClientSQL.GetTranslate("КОНТРОЛЬНАЯ ТОЧКА");
    private static string lng_addNote   = ClientSQL.GetTranslate("Написать отзыв");
    private static string lng_tacticState= ClientSQL.GetTranslate("Тактический режим");
    private static string lng_cancel    = ClientSQL.GetTranslate("Отмена");
    private static string lng_apply     = ClientSQL.GetTranslate("Применить");

	public static bool isShowNoteForm	= false;
	/// <summary>
	/// Awake turns this on only for a fresh level when isBetaDifficultMenu is set. OnGameLoad
	/// clears it after deciding on the menu from the save.
	/// </summary>
	public static bool isShowMenuDifficult	= false;

    /// <summary>
    /// While true, direction input only plans moves in tacticsDict. No turn is calculated until
    /// ApplyTacticState.
    /// </summary>
    public static bool      isTacticState = false;
    private static Color    tacticColor = Color.grey;
    private static Color    tacticUsedColor = Color.yellow;

    public static Queue<VoidFunction>   onTurnEnd = new Queue<VoidFunction>();  // Queue of events who start when unit interaction is end, and string consumables quer.
    /// <summary>
    /// Each callback returns a duration. CalcTurn runs all of them after the AI moves, folds the
    /// longest into the turn time, then clears the queue. They are run by enumeration, not dequeued
    /// one by one.
    /// </summary>
    public static Queue<ActionFunction> onAfterUnitsMove = new Queue<ActionFunction>();  // Queue of events who start when unit interaction is end, and string consumables quer.

    /// <summary>
    /// Sized width+2 by height+2. Column 0, column width+1, row 0 and row height+1 all hold one
    /// shared border tile, so a neighbour lookup from a playable cell (1..width, 1..height) never
    /// leaves the array.
    /// </summary>
    public static Tile [,]   tiles;		// Матрица ячеек поля. Сохранено в проекте.
    /// <summary>
    /// Same size as tiles. A cell holds either one trigger or, once a second is added, a
    /// TrigerContainer listing all of them.
    /// </summary>
    private static Triger[,] trigers;   // Двухмерный массив сокращающий массив тайлов. Информация о класах триггеров.

	public static List <Unit> selectUnits;	// Массив выделенных юнитов игрока. Команда идёт для группы к ним.
	public static List <Unit> playerUnits;	// Массив всех юнитов игрока. Сохранено в проекте.
    /// <summary>
    /// Units that take part in turn calculation. MoveEngine adds units on newly revealed rows, and
    /// CheckUnitActiveState removes units that fall outside activeRect.
    /// </summary>
    public static List <Unit> activeUnits = new List<Unit>();  // Массив всех активных юнитов. Это юниты игрока и враги.

    public static Vector3   forwardDirection   = Vector3.forward;	// Направление вперёд. Она при прокрутки паутины повернуть и задать движение по графику
    /// <summary>
    /// Created in Awake to cover columns 1..width and the rows from engine z-3 to z+23. MoveEngine
    /// shifts it by each move of the engine.
    /// </summary>
    public static Rect      activeRect; // Область в который не попадают враги и происходит расчёт движения. Меньше данной зоны юниты не групбятся и хороняться.

    /// <summary>
    /// Keyed by effect name. TurnEffectAdd rejects a second effect with the same name.
    /// </summary>
    private static Dictionary<string, TurnEffect>   turnEffects;  // Dictionary of good and billed effects.
    /// <summary>
    /// Consumed by SaveTurnState, which clears it and writes the new snapshot to the checkpoint
    /// files.
    /// </summary>
    public static bool                      isCheckPoint    = false;  // Если true то выполнится сейв на последнем полном цикле хода.
    /// <summary>
    /// Each soul's regenForwardPos is saved. The GUI compares the first soul's value with
    /// forwardTurnNumber to blink a hint arrow.
    /// </summary>
    public static List<FireOfSoul>          activeSouls     = new List<FireOfSoul>(); // Список активных точек сохранения.
    public static bool                      isHelperTurnBack = false;

	/// <summary>
	/// Set in Awake. Static members such as ApplyTacticState, PassSomeTurns and the save code reach
	/// the scene's engine through it.
	/// </summary>
	public static Engine activeObject;
    // Вывод GUI движка игры.
    public static VoidFunction  OnEngineGUI;  // Можно подписать любую функцию для отображения в панели GUI. Экранные панели уровней. Изначально есть функция ShowEngineGUI.
    private static bool _isShowGUI = true;
    /// <summary>
    /// Called by the isShowGUI setter only when the value actually changes.
    /// </summary>
    public static VoidFunction  OnShowGUI = Global.NoAction;
    public static VoidFunction  OnHideGUI = Global.NoAction;

    // Содержание GUI
    public static int turnNumber = 0;		    // Номер хода. Сохранено в проекте
    /// <summary>
    /// Grows by the number of rows gained each time the engine passes maxZPosition. It is saved,
    /// and GetProgressFromFile reads it back as a progress value.
    /// </summary>
    public static int forwardTurnNumber = 0;    // Номер хода. Сохранено в проекте.
    /// <summary>
    /// Exposes the blocking-action counter read-only.
    /// </summary>
    public static int totalActions { get { return isAction; } }
    public static bool isShowGUI {
        get { return _isShowGUI; }
        set {
            // Callbacks fire only on a real change, so setting the same value twice is silent.
            // Hiding also removes any open description.
            if( _isShowGUI != value ){
                if( value )
                    OnShowGUI();
                else {
					OnHideGUI();
                    DescrMonoBeh.RemoveDescription(true);
				}
            }
            _isShowGUI = value;
        }
    }
    private static int _money = 0;            // Количество монет. Сохранено в проекте.
    /// <summary>
    /// Every assignment reports the new total to the "Scrooge" achievement. moneySetFromData skips
    /// that report.
    /// </summary>
    public static int money { get {         // Вычесление количества монет.
            return _money;
        }
        set {
            _money = value;                 // Корректировка их количества.
            Achievements.UpdateAchieve("Scrooge", _money); // Вычисление прогресса достижения
        } }
    public static void moneySetFromData(int newValue) { // Только из класса Serializer. Изменение кол-ва монет в обход достижения.
        _money = newValue;
    }

// Про освещение и туман -----------------------------------------------------
    public static bool  isFogEnabled;
    public static float fogStart;
    public static float fogEnd;
    public static Color fogColor;

    public static Color ambientColor;

    public static Color     lightColor;
    public static float     lightIntesity;
    public static Vector3   lightPosition;
    public static float     lightRange;

    public static Color         dirLightColor;
    public static Quaternion    dirLightDirection;
    public static float         dirLightIntensity;

	private static bool  _isBoss = false;
	public static bool   isBoss {
		get { return _isBoss; }
		// Setting the boss flag also widens the player zone from 5 to 9 rows. GetPlayerMoveRect
		// and IsPlayerInFirstLine use that wider zone.
		set {
			playerCeils = value ? PLAYER_CEILS_BOSS : PLAYER_CEILS;
			_isBoss = value;
		}
	}
    /// <summary>
    /// Row count of the player's zone. IsPlayerInFirstLine uses it to find the front row, z +
    /// playerCeils - 1.
    /// </summary>
    public static int    playerCeils = PLAYER_CEILS;
    //-----------

	public static Material	mHightLightArea;            // Облать подсветки клеток игровой арены.

	private static bool		isCalcInProgress = false;   // Если  true то процесс расчёта хода активен. Расчёт это когда происходит прорисовка и стрельба юнитов. Не надо огда открывать окна.
	public static float		versionSaveLoaded = 0;		// Версия игры с которой была загружена карта. Нужна для установки задач игроку.
    /// <summary>
    /// One-shot switches. When false, Start or LoadAfterLabelShow skips the fade once and sets the
    /// flag back to true.
    /// </summary>
    public static bool isShowFadeOut = true;
    public static bool isShowFadeIn = true;

	// Данные сохранения ходов.
	private static byte[]		data;
	/// <summary>
	/// Snapshot of the turn before the current one; UndoTurn loads it. turnStream holds the
	/// snapshot of the turn just finished.
	/// </summary>
	private static MemoryStream	lastTurnStream;
	private static MemoryStream	turnStream;
	/// <summary>
	/// Time.time when CalcTurn began. Used to enforce minTurnLength.
	/// </summary>
	private static float		startTurnCalcTime;

	// Для сортировки юнитов при стрельбе --------------------------- Start
	private static int RightComparer(Tile x, Tile y){
		return( -x.x + y.x );
	}
	private static int LeftComparer(Tile x, Tile y){
		return( x.x - y.x );
	}
	private static int ForwardComparer(Tile x, Tile y){
		return( -x.z + y.z );
	}
	private static int BackwardComparer(Tile x, Tile y){
		return( x.z - y.z );
	}
	/// <summary>
	/// Diagonal order by descending x+z. A unit at (4,6), sum 10, moves before one at (5,3), sum 8.
	/// </summary>
	private static int ForwardRightComparer(Tile x, Tile y){
		return( -(x.x + x.z) + (y.x + y.z) );
	}
	private static int BackwardLeftComparer(Tile x, Tile y){
		return( x.x + x.z - (y.x + y.z) );
	}
	/// <summary>
	/// Ascending x-z, so the most left-and-forward unit leads. (2,8) gives -6 and sorts before
	/// (5,3), which gives 2.
	/// </summary>
	private static int ForwardLeftComparer(Tile x, Tile y){
		return( x.x - x.z - (y.x - y.z) );
	}
	private static int BackwardRightComparer(Tile x, Tile y){
		return( -(x.x - x.z) + (y.x - y.z) );
	}
	private static int InitiativeComparer(Unit x, Unit y){
		// Descending initiative, with ties broken by descending level. The initiative difference
		// is cast to int before scaling by 100, so initiatives 7.5 and 7.2 count as equal and the
		// level decides.
		return( ((int)(-x.initiative + y.initiative)) * 100 + (-x.level + y.level ) );
	}
	private static int playerFormationComparer(Unit x, Unit y){
		// Orders by defence plus magicDefence divided by hitRange, ascending. The result is
		// truncated to int, so scores closer than 1 compare as equal. SaveStandartParams uses it
		// to place players on a new level.
		float xDefence = x.defence + x.magicDefence / x.hitRange;
		float yDefence = y.defence + y.magicDefence / y.hitRange;
		return( (int)(xDefence - yDefence) );
	}
	// Для сортировки юнитов при стрельбе --------------------------- End
	#endregion

	// Параметры поля и сцены.
	public int		width = 10;
	public int		height = 30;
	public int		maxUnitsCount = 12;
	public int		maxSelectUnits = 2;
	public float	expGainForEnemy = 50f;

	public Light		mainLight;
	public Light		dirLight;
	/// <summary>
	/// Normalized once in Awake.
	/// </summary>
	public DropChance	dropChance;
	public bool			isBetaDifficultMenu;
	[HideInInspector]
	public bool			isNeedTurnBack;
	[HideInInspector]
	public bool			isNeedHeal;

	/// <summary>
	/// Pending passive turns. PassSomeTurns adds to it, and each SaveTurnState spends one by
	/// starting another zero-length turn.
	/// </summary>
	private int			passTurns;
	/// <summary>
	/// Units numbered on screen when showSpeed is on. Rebuilt by UpdateSpeedList.
	/// </summary>
	private List<Unit>	speedList = new List<Unit>();

	public int z {
		// Engine board row from world z. A position of 7.2 gives RoundToInt(7.7) = 8.
		get { return Mathf.RoundToInt(transform.position.z + 0.5f); }
	}

	#region Unity Methods -----------------------------------------------------
	void Awake () {
        // Every static field survives scene loads, so Awake resets them all here. activeObject is
        // set first because the static helpers called below read it.
        activeObject	= this;

		isBoss          = false;
		isShowGUI		= true;

        // New lists replace the previous scene's lists, so stale unit references are not carried
        // over.
        selectUnits		= new List<Unit>();
        playerUnits		= new List<Unit>();
        activeUnits		= new List<Unit>();
        onTurnEnd		= new Queue<VoidFunction>();
        onAfterUnitsMove= new Queue<ActionFunction>();

        OnEngineGUI     = ShowEngineGUI;

        turnNumber = 0;
        forwardTurnNumber = 0;
        // Flames from the previous scene are destroyed before the list is emptied.
        foreach( FireOfSoul fireSoul in activeSouls )
            fireSoul.Destroy();
        activeSouls.Clear();

        maxZPosition = z;

        isAction = 0;
		startPosition = transform.position;
		isShowNoteForm = false;

		// Two extra cells per axis for the border frame.
		tiles					= new Tile [width + 2, height + 2];
		trigers					= new Triger [width + 2, height + 2];
        turnEffects				= new Dictionary <string, TurnEffect>();

		// Создание граничных ячеек поля.
		Tile borderCeil			= new GameObject("border") {transform = {position = Vector3.zero}}.AddComponent<Tile>();
		for( int y = 0; y < height + 2; y++ ){
			tiles [0, y]		= borderCeil;
			tiles [width+1, y]	= borderCeil;
		}
		for( int x = 0; x < width + 2; x++ ){
			tiles [x, 0]		= borderCeil;
			tiles [x, height+1] = borderCeil;
		}

		// Создание области для юнитов на сцене. Заморозка.
		activeRect = new Rect( 0.5f, transform.position.z - 3, width + 0.5f, 25 + 1);

		TimeLine.Clear();
		// The beta difficulty menu is offered only on a fresh start. For a loaded save, OnGameLoad
		// decides from the file's flag.
		isShowMenuDifficult |= isBetaDifficultMenu && !isLevelWasLoaded;
		if( isShowMenuDifficult )
			gameObject.AddComponent<MenuDifficult>();

		// A loaded game is restored by OnGameLoad as the first timeline point, which Update
		// reaches through TimeLine.UpdateTimer.
		if( isLevelWasLoaded )
			TimeLine.AddFirstPoint( OnGameLoad );
		else {
			// A fresh level keeps its scene lighting as the saved snapshot.
			isShowMenuDifficult = false;
			InitializeLights();
		}

		dropChance.Normalize( );

		// Debug builds switch TextEditor to its editable button drawer.
		if( Debug.isDebugBuild )
			TextEditor.GUIDrawButton = TextEditor.GUIDrawButtonEdit;
	}

	void Start(){
		// Caches the highlight material that ShowCeilsForMove puts back on the shared attack cube.
		mHightLightArea = Global.activeObj.attackAreaCube.renderer.material;

		isTacticAvailible = CheckTactisIsAvailible();

		// Plays the fade-out unless a caller turned it off once, in which case only the flag is
		// reset.
		if( isShowFadeOut ){
			FadeOutIn newEffect = Instantiate(Defaults.instance.fadeEffect) as FadeOutIn;
			newEffect.isPlayOut = true;
		} else
            isShowFadeOut = true;
	}

	void OnDrawGizmos(){
		// Cyan outlines the whole array including the border, and magenta outlines the playable
		// cells. The white lines mark the engine row and rows z+23 and z-3, the front and back
		// edges of activeRect.
		Gizmos.color = Color.cyan;
		Gizmos.DrawLine(new Vector3(-0.5f, 0, -0.5f), new Vector3(width + 2 - 0.5f, 0, -0.5f));
		Gizmos.DrawLine(new Vector3(-0.5f, 0, -0.5f), new Vector3(-0.5f, 0, height + 2 - 0.5f));

		Gizmos.DrawLine(new Vector3(width + 2 - 0.5f, 0, height + 2 - 0.5f), new Vector3(width + 2 - 0.5f, 0, -0.5f));
		Gizmos.DrawLine(new Vector3(width + 2 - 0.5f, 0, height + 2 - 0.5f), new Vector3(-0.5f, 0, height + 2 - 0.5f));

		Gizmos.color = Color.magenta;
		Gizmos.DrawLine(new Vector3(0.5f, 0, 0.5f), new Vector3(width + 1 - 0.5f, 0, 0.5f));
		Gizmos.DrawLine(new Vector3(0.5f, 0, 0.5f), new Vector3(0.5f, 0, height + 1 - 0.5f));

		Gizmos.DrawLine(new Vector3(width + 1 - 0.5f, 0, height + 1 - 0.5f), new Vector3(width + 1 - 0.5f, 0, 0.5f));
		Gizmos.DrawLine(new Vector3(width + 1 - 0.5f, 0, height + 1 - 0.5f), new Vector3(0.5f, 0, height + 1 - 0.5f));

		Gizmos.color = Color.white;
		Gizmos.DrawLine(new Vector3(-0.5f, 0, transform.position.z + 23), new Vector3(width + 1.5f, 0, transform.position.z + 23));

		Gizmos.DrawLine(new Vector3(-0.5f, 0.0f, transform.position.z), new Vector3(width + 1.5f, 0.0f, transform.position.z));

		Gizmos.DrawLine(new Vector3(-0.5f, 0.0f, transform.position.z - 3), new Vector3(width + 1.5f, 0.0f, transform.position.z - 3));
	}

	public void Update () {
        // Menu is checked before anything else, so it works even while a turn is calculating.
        if( Input.GetButtonDown("Menu") ) {
            MenuPress();
            return;
        }

		// Если идёт процес действия на таймлинии то обновить ее состояние.
		if( TimeLine.totalPoints == 0 ){   
			// Если тригер не активен то можно обработать управления.
			if( isAction == 0 && Input.anyKey ){	// Если нет активных событий то обработка управления.
                // Checked in priority order: tactic planning, then movement, then Wait (a turn
                // with zero move time), then the other keys. Each branch returns so only one
                // command runs per frame.
                if (isTacticState) {
                    CheckTacticControlls();
                    return;
                }
                if (IsMoveControlls())
                    return;
                if ( Input.GetButton("Wait") ) { // Кнопка задержки.
                    CalcTurn( 0 );
                    return;
                }
                if ( Input.anyKeyDown) {
                    CheckKeyControlls();
                    return;
                }
			}
            // Отмена активного режима.
            if(Consumes.isUseState && Input.GetButtonDown("QuickConsume"))
                Consumes.StopActiveState.Invoke();
		} else
			TimeLine.UpdateTimer();
	}

    /// <summary>
    /// Uses the same signed axes as IsMoveControlls but only plans moves, so no turn starts. Wait
    /// or JoystickStart applies the plan, and Tactic cancels it.
    /// </summary>
    private void CheckTacticControlls() {
        if (Input.GetButton("Forward")) {
            float timeToMove = 0;
            // Unity's Mathf.Sign returns 1 for 0, so a zero axis value counts as the positive
            // direction.
            if (Mathf.Sign(Input.GetAxis("Forward")) >= 0)
                MoveForward(ref timeToMove);
            else
                MoveBackward(ref timeToMove);
            return;
        }
        if (Input.GetButton("Right")){
            float timeToMove = 0;
            if (Mathf.Sign(Input.GetAxis("Right")) >= 0)
                MoveRight(ref timeToMove);
            else 
                MoveLeft(ref timeToMove);
            return;
        }
        if (Input.GetButton("ForwardRight")) {
            float timeToMove = 0;
            if (Mathf.Sign(Input.GetAxis("ForwardRight")) >= 0)
                MoveForwardRight(ref timeToMove);
            else
                MoveBackwardLeft(ref timeToMove);
            return;
        }
        if (Input.GetButton("ForwardLeft")) {
            float timeToMove = 0;
            if (Mathf.Sign(Input.GetAxis("ForwardLeft")) >= 0)
                MoveForwardLeft(ref timeToMove);
            else 
                MoveBackwardRight(ref timeToMove);
            return;
        }
        if (Input.anyKeyDown) {
            if (Input.GetButtonDown("Wait") || Input.GetButtonDown("JoystickStart")) {
                ApplyTacticState();
                return;
            }
            if (Input.GetButtonDown("Tactic")) {
                CancelTacticState();
                return;
            }
            if (Input.GetButtonDown("QuickConsume")) {
                Consumes.QuickConsume();
                return;
            }
        }
    }

	/// <summary>
	/// Each direction button is a signed axis. A Forward axis of -1 runs MoveBackward. Returns true
	/// once a move has been issued and its turn started, so Update stops checking other input.
	/// </summary>
	private bool IsMoveControlls() {
		if( Input.GetButton("Forward") ){
			float timeToMove = 0;
			if( Mathf.Sign( Input.GetAxis("Forward") ) >= 0 )
				MoveForward(ref timeToMove);
			else
				MoveBackward(ref timeToMove);
			CalcTurn( timeToMove );
			return(true);
		}
        if ( Input.GetButton("Right") ){
            float timeToMove = 0;
            if( Mathf.Sign( Input.GetAxis("Right") ) >= 0 )
                MoveRight(ref timeToMove);
            else
                MoveLeft(ref timeToMove);
			CalcTurn( timeToMove );
			return(true);
        }
		if ( Input.GetButton("ForwardRight") ){
			float timeToMove = 0;
			if( Mathf.Sign( Input.GetAxis("ForwardRight") ) >= 0 )
				MoveForwardRight(ref timeToMove);
			else
				MoveBackwardLeft(ref timeToMove);
			CalcTurn( timeToMove );
			return(true);
		}
		if ( Input.GetButton("ForwardLeft") ){
			float timeToMove = 0;
			if( Mathf.Sign( Input.GetAxis("ForwardLeft") ) >= 0 )
				MoveForwardLeft(ref timeToMove);
			else
				MoveBackwardRight(ref timeToMove);
			CalcTurn( timeToMove );
			return(true);
		}
		return(false);
	}

	private void CheckKeyControlls(){
		// Turning the display on rebuilds the list at once so the numbers are current.
		if ( Input.GetKeyDown(KeyCode.LeftAlt) || Input.GetButtonDown("ShowSpeed")){
			showSpeed = !showSpeed;
			if( showSpeed )
				UpdateSpeedList();
		}
		// Quick consume returns early, so no other key in this frame is handled.
		if ( Input.GetButtonDown("QuickConsume")){   // Нажатие быстрых кнопок.
			Consumes.QuickConsume();
			return;
		}
        if ( Input.GetButtonDown("Inventory") && Hero.activeHero )
			Hero.activeHero.ButtonInventory();
        // Undo goes through the TurnBack consumable, so it only works while at least one is owned.
        if ( Input.GetButtonDown("UndoTurn") ){
            if( Consumes.GetCountOf(ConsumeTypes.TurnBack) > 0  )
                Consumes.instance.ButtonUseConsume(Consumes.instance.showParams[(int)ConsumeTypes.TurnBack]);
		} else if( Input.GetButtonDown("Tactic") ){
			StartTacticState();
		} else if( Input.GetButtonDown("FireUnit") ){
			// Only a described unit on the player's team can be fired.
			if( DescrMonoBeh.activeDescriptionObj is Unit && (DescrMonoBeh.activeDescriptionObj as Unit).team == TeamTypes.Player)
				(DescrMonoBeh.activeDescriptionObj as Unit).ButtonTryFireUnit();
		} else if( Debug.isDebugBuild && Input.GetButtonDown("QuickSave") ){
			SaveGame();
		} else if( Debug.isDebugBuild && Input.GetButtonDown("LoadLast") ){
			LoadLast();
		} else if( Debug.isDebugBuild && Input.GetKeyDown(KeyCode.K) ){
			RemoveAllEnemies();
		}
	}

	public void UpdateSpeedList(){
		 // Sorting reorders the shared activeUnits list in place. Then only described units inside
		 // a 12-row band, starting two rows above activeRect's bottom, are kept in initiative
		 // order.
		 activeUnits.Sort(InitiativeComparer);
		 speedList.Clear();
		 Rect enemyRect		= new Rect(activeRect);
		 enemyRect.y		+= 2;
		 enemyRect.height	= 12;
		 foreach( Unit item in activeUnits )
				if( item.isUnitDesrc && enemyRect.Contains(item.pos) )
					 speedList.Add(item);
 	}

	public void RemoveFromSpeedList(Unit unitToRemove){
		speedList.Remove(unitToRemove);
	}

	/// <summary>
	/// Closes only the top item, in a fixed priority: consume mode, tactic plan, unit description,
	/// upgrade menu, shop, helper message, item menu, game menu. Returns true if something closed,
	/// so one Menu press peels off one layer.
	/// </summary>
	public bool CloseAllWindows(){
        if (Consumes.isUseState) {
            Consumes.StopActiveState.Invoke();
            return true;
        } else if ( isTacticState ) {
			CancelTacticState();
			return(true);
        } else if ( Unit.ActiveDescrUnit ) {
			DescrMonoBeh.RemoveDescription();
			return true;
		} else if ( Unit.activeUpgradeUnit != null ) {
			Unit.activeUpgradeUnit.ButtonCloseUpgradeMenu();
			return(true);
		} else if ( Vendor.activeVendor ) {
			Vendor.activeVendor.CloseShop();
			return(true);
		} else if ( Helper.activeHelper.isHelperShowing ) {
			Helper.activeHelper.CloseActiveMessage();
			return(true);
		} else {
			MenuItemShowNew itemMenu = gameObject.GetComponent<MenuItemShowNew>();
			if( itemMenu ){   // Если открыто меню инвентаря - закрыть его
				itemMenu.DestroyMenu();
				return(true);
			} else {
				MenuGame gameMenu = gameObject.GetComponent<MenuGame>();
				if( gameMenu ){
					gameMenu.CloseMenu();
					SoundMaster.PlayUISound( Defaults.instance.soundButtonUndo );
					return(true);
				}
			}
		}
		return(false);
	}

	/// <summary>
	/// When CloseAllWindows closed something, nothing else happens. The returned reference is the
	/// one looked up before AddComponent, so it is null when a new menu was just opened.
	/// </summary>
	public MenuGame MenuPress( ){
		if( CloseAllWindows() )
			return(null);

		// Если меню не открыто - открывается окно меню.
		MenuGame MenuComp = gameObject.GetComponent<MenuGame>();
		if( MenuComp == null ){
			gameObject.AddComponent<MenuGame>();
			SoundMaster.PlayUISound( Defaults.instance.soundButtonPress );
		}

		return(MenuComp);
	}

	public void MapPress( ){
		// Если карта не открыта - открыть её, иначе закрыть.
		MenuMap MenuComp = gameObject.GetComponent<MenuMap>();
		// Toggles the map: it opens when absent and closes through its own method when present.
		if( MenuComp == null )
			gameObject.AddComponent<MenuMap>();
		else
			MenuComp.CloseMenuMap();
	}

	private void ShowHelp(){      // Вызов справочного окна.
		gameObject.AddComponent<MenuTuition>();
	}
    #endregion

    #region Unity Methods -> OnGUI
    // Управление компонентом
    void OnGUI() {
        // OnEngineGUI starts as ShowEngineGUI in Awake and can be swapped for another panel.
        if( isShowGUI )
            OnEngineGUI( );
	}

    private void ShowEngineGUI( ) {
		GUI.skin = Global.activeObj.gameSkin;
		GUI.enabled = true;

		#region Обработка отображения GUI этого отряда.
		GUI.depth = 6;
		// In tactic mode, draws a banner with Apply and Cancel. Otherwise, if tactics are
		// unlocked, draws the small tactic button in the bottom-left corner.
		if( isTacticState ) {
            var labelStyle = GUI.skin.GetStyle("BigLabel");
            Rect area = new Rect(0, 100, Screen.width, labelStyle.CalcHeight(new GUIContent(lng_tacticState), Screen.width));
			GUI.Label( area, lng_tacticState, labelStyle );

			area = new Rect(0, 100, Screen.width, 120);
			Joystick.SetBox(area);
			// Centres the pair. On a 1000 px screen Apply spans 350..498 and Cancel 514..638.
			Rect buRect = new Rect(Screen.width * 0.5f - 150, area.y + 72, 148, 40);

			GUI.SetNextControlName("tacticStart");
			if( GUI.Button(buRect, lng_apply, GUI.skin.GetStyle("ButtonGreen")) || Joystick.IsButton(buRect, "tacticStart"))
				ApplyTacticState();

            buRect.x +=  buRect.width + 16;
            buRect.width = 124;
			GUI.SetNextControlName("tacticCancel");
			if( GUI.Button(buRect, lng_cancel, GUI.skin.GetStyle("ButtonRed")) || Joystick.IsButton(buRect, "tacticCancel"))
				CancelTacticState();
		} else if( isTacticAvailible ){
			Joystick.SetBox(new Rect(0, Screen.height - 64, 64, 64));
            Rect buTactic = new Rect(10, Screen.height - 50, 40, 40);
			GUI.SetNextControlName("tacticStart");
			if( GUI.Button(buTactic, string.Empty, GUI.skin.GetStyle("ButtonTactic")) || Joystick.IsButton(buTactic, "tacticStart")){
				print("joystic Start Tactic State");
				StartTacticState();
			}
		}

		GUI.depth = 4;
        Rect buMenu = new Rect(Screen.width - 50, 10, 40, 40);
		GUI.SetNextControlName("engineMenu");
		// The toggle is always drawn as on, so a click returns false, and !Toggle means "clicked".
		if( !GUI.Toggle(buMenu, true, string.Empty, GUI.skin.GetStyle("Close")) || Joystick.IsButton(buMenu, "engineMenu"))		// Кнопка меню игры.
			MenuPress( );
        // Кнопка включения закрывания или открывания инвентоаря.
		Hero.activeHero.GUIDrawButtonInventory();

        // Hints show only below Hard. Time % 1.6 > 0.4 keeps them visible for 1.2 s of every 1.6
        // s, which makes them blink.
        if (Global.difficultLevel < DifficultTypes.Hard && Time.time % 1.6f > 0.4f){
            if (activeSouls.Count > 0 && activeSouls[0].regenForwardPos < forwardTurnNumber)
                GUI.DrawTexture(new Rect(Screen.width - 128, 54, 64, 64), Global.activeObj.texUpgradeArrow);

            if (isNeedTurnBack && Consumes.GetCountOf(ConsumeTypes.TurnBack) > 0)
                GUI.DrawTexture(new Rect(Screen.width - 128, 118, 64, 64), Global.activeObj.texUpgradeArrow);

            if (isNeedHeal && Consumes.GetCountOf(ConsumeTypes.Heal) > 0) 
                GUI.DrawTexture(new Rect(Screen.width - 128, 186, 64, 64), Global.activeObj.texUpgradeArrow);
        }

        // Numbers are drawn only while idle, so they don't lag behind units that are moving.
        if ( showSpeed && !isCalcInProgress && IsControllIsFree() ) {
            var speedStyle = GUI.skin.GetStyle("SpeedShower");
			Rect speedArea = new Rect(0, 0, 23, 23);
			Vector3 unitPos;
			// The first nine labels are single digits in a 23 px box; from 10 upward the box
			// widens to 26 px.
			for( int i = 0; i < speedList.Count && i < 9; i++ ){
				unitPos = Camera.main.WorldToScreenPoint(speedList[i].transform.position);
				speedArea.x = unitPos.x;
				// WorldToScreenPoint counts y from the bottom, GUI from the top, so y is flipped.
				speedArea.y = Screen.height - unitPos.y;
				GUI.Label(speedArea, (i + 1).ToString(), speedStyle);
			}

			speedArea.width = 26;
			for( int i = 9; i < speedList.Count; i++ ){
				unitPos = Camera.main.WorldToScreenPoint(speedList[i].transform.position);
				speedArea.x = unitPos.x;
				speedArea.y = Screen.height - unitPos.y;
				GUI.Label(speedArea, (i + 1).ToString(), speedStyle);
			}
		}

		// Bars are hidden while a unit description is open.
		if( Global.isHealthBars && Unit.ActiveDescrUnit == null ){
			GUI.depth = int.MaxValue;
			Vector3 edgeUnit;
            float alfaScale = isBoss ? 3 : 1;
			foreach( Unit unit in activeUnits ){
				if( unit.isUnitDesrc ){
					edgeUnit = Camera.main.WorldToScreenPoint(unit.ceilRender.transform.position + Vector3.up);
					// Alpha falls 0.5 per unit of camera depth beyond 25. Depth 26 gives 0.5 and
					// depth 27 gives 0; on a boss level the base of 3 keeps bars visible until
					// depth 31.
					GUI.color = new Color(1, 1, 1, alfaScale - (edgeUnit.z - 25) * 0.5f);
					Rect backArea	= new Rect( edgeUnit.x - healthBarWidth * 0.5f, Screen.height - edgeUnit.y, healthBarWidth, 4 );
					GUI.DrawTexture( backArea, Global.activeObj.texHBBack );
					backArea.x++;
					// The front bar is inset 1 px and scaled by the unit's health fraction over
					// the remaining 58 px.
					backArea.width = unit.healthBar * (healthBarWidth - 2);
					if( unit.team == TeamTypes.Player )
						GUI.DrawTexture( backArea, Global.activeObj.texHBFront );
					else if( unit.team == TeamTypes.None || unit.team == TeamTypes.Friend )
						GUI.DrawTexture( backArea, Global.activeObj.texHBNetral );
					else
						GUI.DrawTexture( backArea, Global.activeObj.texHBEnemy );
				}
			}
			GUI.color = Color.white;
		}
		#endregion
	}

	public void RemoveAllEnemies(){
		// Every non-enemy team is masked out, so only enemy-team described units are removed.
		TeamTypes team = TeamTypes.None | TeamTypes.Player | TeamTypes.Boss | TeamTypes.Friend;
		// Runs backwards so that, if RemoveFromArrays drops the unit from activeUnits, the indices
		// not yet visited stay valid.
		for( int i = activeUnits.Count - 1; i > -1; i-- ){
			if( (activeUnits[i].team & team) > 0 )
				continue;
			if( activeUnits[i].isUnitDesrc == false )
				continue;
			// The object is destroyed after 0.1 s, while removal from the arrays happens at once.
			Destroy( activeUnits[i].gameObject, 0.1f );
			activeUnits[i].RemoveFromArrays(false);
		}
	}
    #endregion
    #region Обработка входящих данных ---------------------------------------

	private void UpdateEnginePosition () {
		// Обработка движения по вертикале. Если нужно то перемещение.
		if( !isBoss && IsCanMoveEngine() )
			MoveEngine( Vector3.forward );

		// Получение жизни юнитами если играждого уровня.
		if( Global.difficultLevel == DifficultTypes.Easy )
			foreach( Unit item in playerUnits ){
				// On Easy each player unit regains a fraction of max life per turn, capped at max.
				// With maxLife 100, a gain of 0.02 and life 99, the result is min(100, 101) = 100.
				item.life = Mathf.Min(item.maxLife, item.life + item.maxLife * Global.unitTurnGainLife);
                item.UpdateLifeColor();
			}
	}

	private bool IsCanMoveEngine(){			// Проверка может ли инженер двигаться вперед или ждать.
		Tile item;
		// Scans rows z-1 and z across columns 1..width. Any described unit whose team matches
		// commandMask blocks the move.
		for( int i = -1; i < 1; i++ ){
			for( int x = 1; x <= width; x++ ){
				item = tiles[x, z + i];
				if( item != null && (item.team & commandMask) > 0 && (item as Unit) && (item as Unit).isUnitDesrc )
					return(false);
			}
		}
		return(true);
	}

	// Перемещает двигатель вперед на 1 ход.
	// Изменяется перемещение инженера и происходит отключение и включение показа юнитов.
	private void MoveEngine (Vector3 direction) {
		transform.Translate ( direction, Space.World );
		// A move longer than 2 counts as a teleport and is passed to each check. The loop over
		// activeUnits runs backwards because CheckUnitActiveState removes by index.
		bool isThisTeleport = direction.magnitude > 2;
		// Проверка при движении. Если юнит обошел игрока по вертикале то его следует удалить от взаимодействия.
		for( int i = activeUnits.Count - 1; i >= 0; i-- )
            CheckUnitActiveState(i, isThisTeleport);

		Triger inTriger;
		Tile   inTile;
		// Для юнитов, которых обошли не ародян скрыть действия.
		if( direction.z > 0 ){
			// The row just behind the rear edge (z-4, so row 6 when z is 10) has its triggers,
			// container children and non-unit tiles deactivated. Units there are left to
			// CheckUnitActiveState.
			int backLine	= z - 3 - 1;
			for( int w = 1; w <= width; w++ ){
				inTriger	= trigers[w, backLine];
				if( inTriger != null ){
                    if( inTriger.trigerType == TrigerTypes.Container ) {
                        inTriger.gameObject.SetActive(false);
                        foreach( Triger newTriger in ( inTriger as TrigerContainer ).trigerList )
						    newTriger.gameObject.SetActive(false);
                    } else
						inTriger.gameObject.SetActive(false);
				}
				inTile	= tiles[w, backLine];
				if( inTile && !(inTile is Unit) )
					inTile.gameObject.SetActive(false);
			}
		}

		// Новая обработка перемещения вперед.
		activeRect.x += direction.x;
		// The active window follows the engine by the same offset.
		activeRect.y += direction.z;

		if( direction.z > 0 ){
			// Only rows newly exposed at the top are revealed. With rect y 8, height 26 and a tall
			// board, forwardLine is 35: a one-row step reveals row 34, and a five-row teleport
			// reveals rows 30..34. The z-3 lower bound keeps teleports from reaching behind the
			// window.
			int forwardLine	= (int)Mathf.Min(height + 1, activeRect.y + activeRect.height + 1);
			for( int y = (int)Mathf.Max(z - 3, forwardLine - direction.z); y < forwardLine; y++ ){
				// Rounds the rect's 0.5-offset edges to whole columns. For 0.5..11 that is columns
				// 1..10.
				for( int x = (int)(activeRect.xMin + 0.5); x <= (int)(activeRect.xMax - 0.5); x++ ){
					inTile = tiles[x, y];
					if( inTile is Tile ){		// Если есть юнит, назанчить ему ждать
						if( inTile is Unit ){
							// A BigUnit fills several cells, so it can be met again in the same
							// sweep; the Contains check keeps it in activeUnits once.
							if( inTile is BigUnit && activeUnits.Contains(inTile as Unit) )
								continue;
							activeUnits.Add( inTile as Unit );		// Добавить в расчетный список.
							(inTile as Unit).objectRender.animation.Play("aniWait");
						}
						// Every revealed tile is switched on, unit or not.
						inTile.gameObject.SetActive(true);			// Обязательную активацию.
					}

					inTriger	= trigers[x, y];
					if( inTriger != null ){
                        if (inTriger.trigerType == TrigerTypes.Container) {
                            inTriger.gameObject.SetActive(true);
                            foreach( Triger newTriger in (inTriger as TrigerContainer).trigerList )
								newTriger.gameObject.SetActive(true);
                        } else
							inTriger.gameObject.SetActive(true);
					}
				}
			}

			// Вычисляем максимальную позицию Z и тогда добавляем количество ходов вперед. Тут же даём игроку хилку за движение вперёд.
			if( maxZPosition < z ){
				int passDistance	= z - maxZPosition;
				float playerRegenCount = Global.unitGainLife * passDistance;
				foreach( Unit unit in playerUnits ){
					unit.life = Mathf.Min(unit.maxLife, unit.life + unit.maxLife * playerRegenCount);
                    unit.UpdateLifeColor();
                }
				forwardTurnNumber	+= passDistance;
				maxZPosition		 = z;
			}
		} else if( direction.z < 0 ) {
			Debug.LogWarning("Error! Wrong Engine Move direction!");
			// Backward moves are logged as errors and reveal only the rect's bottom row, clamped
			// to row 1 so it never reads row 0.
			int backwardLine	= (int)Mathf.Max(activeRect.yMin, 1);	// Это критично если будет работать нгаза. Зашита на всякий случай
			for( int x = (int)activeRect.xMin; x <= (int)activeRect.xMax; x++ ){
				inTile	= tiles[x, backwardLine];
				if( inTile is Tile ){		// Если есть юнит, назанчить ему ждать
					if( inTile is Unit ){
						if( inTile is BigUnit && activeUnits.Contains(inTile as Unit) )
							continue;
						activeUnits.Add( inTile as Unit );		// Добавить в расчетный список.
						(inTile as Unit).objectRender.animation.Play("aniWait");
					}
					inTile.gameObject.SetActive(true);			// Обязательную активацию.
				}

				inTriger	= trigers[x, backwardLine];
				if( inTriger != null ){
                    if (inTriger.trigerType == TrigerTypes.Container) {
                        inTriger.gameObject.SetActive(true);
                        foreach( Triger newTriger in (inTriger as TrigerContainer).trigerList )
							newTriger.gameObject.SetActive(true);
                    } else
						inTriger.gameObject.SetActive(true);
				}
			}
		}

		// The camera is shifted back by the move, then the glide coroutine is stopped and
		// restarted so only one instance eases it from there.
		Camera.main.transform.Translate(-direction, Space.World);
        CameraController.activeCamera.StopCoroutine("MoveCameraToStartLocalPosition");
        CameraController.activeCamera.StartCoroutine("MoveCameraToStartLocalPosition");
	}

	/// <summary>
	/// Waits one frame, then rechecks the unit by its current index. It is a coroutine, so it must
	/// be started with StartCoroutine to run.
	/// </summary>
	public static IEnumerator CheckUnitActiveState(Unit unit){
		yield return null;
        if (activeUnits.Contains(unit))
            CheckUnitActiveState(activeUnits.IndexOf(unit), false);
	}

    private static void CheckUnitActiveState(int unitIndex, bool isTeleport) {
        Unit unit = activeUnits[unitIndex];
        // A unit outside activeRect leaves the turn list and is hidden. Its description is closed
        // first if it was the one on show.
        if (!activeRect.Contains(unit.pos)) {
            if (DescrMonoBeh.activeDescriptionObj == unit)
				DescrMonoBeh.RemoveDescription(true);
			activeUnits.RemoveAt(unitIndex);
			unit.gameObject.SetActive(false);
		}		
	}
	#endregion

	#region Методы передвижения пачки юнитов ----------------------------------
	public Rect GetPlayerMoveRect( ){
		// Covers columns 1..width and rows z-1 to z+4 (z-1 to z+8 on a boss). For z = 10, y spans
		// 8.5..14.49, which contains row centres 9..14.
		if( isBoss )
			return( new Rect (0.5f, z - 1.5f, width, 9.99f) );
		return( new Rect (0.5f, z - 1.5f, width, 5.99f) );
	}

	public void ShowCeilsForMove () {
		Rect playerActiveRect		= GetPlayerMoveRect();
		Transform cube				= Global.activeObj.attackAreaCube;	// Отображение всех юнитов для которых можно найти свободное место.
		// Stretches the shared cube over the move rect, just above the floor, and restores the
		// highlight material.
		cube.localScale				= new Vector3(playerActiveRect.width, 1, playerActiveRect.height);
		cube.position				= new Vector3(playerActiveRect.center.x, 0.03f, playerActiveRect.center.y);
		cube.renderer.enabled		= true;
		cube.renderer.material		= mHightLightArea;
	}

	public void InputToMove( Vector3 direction ){				// Обработка события направления мыши для юнита.
		// Ignored unless input is free. UnSafeDragToMove skips this check.
		if( IsControllIsFree() )
			UnSafeInputToMove( direction );
	}

    public void UnSafeDragToMove(Vector3 direction) {
        UnSafeInputToMove(direction);
    }

    public void WaitTurn() {
        // A zero-length turn, only when no action or timeline point is pending.
        if (IsControllIsFree())
            CalcTurn(0.0f);
    }

	private void UnSafeInputToMove( Vector3 direction ){				// Обработка события направления мыши для юнита.
		// A move is orthogonal when one axis is more than three times the other, otherwise
		// diagonal. (x=1, z=0.5) fits neither 1 > 1.5 nor 0.5 > 3, so it is ForwardRight; (x=4,
		// z=1) gives 4 > 3, so it is Right.
		float diDist = 3.0f;
		float x = direction.x;
		float z = direction.z;
		float timeToMove = 0;

		// Вычисление напраления. Если 3 раза больше или 3/4 например то переход по диагонали. Иначе по вертикале/горизонтали.
		if( z > 0 )	{
			if( x > 0 ){
				if( x > z * diDist )
					MoveRight( ref timeToMove );
				else if( z > x * diDist )
					MoveForward( ref timeToMove );
				else
					MoveForwardRight( ref timeToMove );
			} else {
				if( -x > z * diDist )
					MoveLeft( ref timeToMove );
				else if( z > x * -diDist )
					MoveForward( ref timeToMove );
				else
					MoveForwardLeft( ref timeToMove );
			}
		} else {
			if( x > 0 ){
				if( x > z * -diDist )
					MoveRight( ref timeToMove );
				else if( -z > x * diDist )
					MoveBackward( ref timeToMove );
				else
					MoveBackwardRight( ref timeToMove );
			}
			else{
				if( -x > z * -diDist )
					MoveLeft( ref timeToMove );
				else if( -z > x * -diDist )
					MoveBackward( ref timeToMove );
				else
					MoveBackwardLeft( ref timeToMove );
			}
		}
        // In tactic mode the move is only planned; no turn is calculated.
        if( !isTacticState )
            CalcTurn (timeToMove);
	}

	private void MoveForward ( ref float timeToMove ) {
		// Each direction sorts playerUnits with its comparer so the leading unit moves first, then
		// shares MoveSelection.
		playerUnits.Sort( ForwardComparer );
		MoveSelection( Vector3.forward, ref timeToMove );
	}

	private void MoveBackward ( ref float timeToMove ) {
		playerUnits.Sort( BackwardComparer );
		MoveSelection( -Vector3.forward, ref timeToMove );
	}

	private void MoveLeft ( ref float timeToMove ) {
		playerUnits.Sort( LeftComparer );
		MoveSelection( -Vector3.right, ref timeToMove );
	}

	private void MoveRight ( ref float timeToMove ) {
		playerUnits.Sort( RightComparer );
		MoveSelection( Vector3.right, ref timeToMove );
	}
	
	/// <summary>
	/// Diagonals use the sum or difference of x and z, so the unit furthest along the diagonal
	/// leads.
	/// </summary>
	private void MoveForwardRight ( ref float timeToMove ) {
		playerUnits.Sort( ForwardRightComparer );
		MoveSelection( new Vector3(1, 0, 1), ref timeToMove );
	}
	
	private void MoveForwardLeft ( ref float timeToMove ) {
		playerUnits.Sort( ForwardLeftComparer );
		MoveSelection( new Vector3(-1, 0, 1), ref timeToMove );
	}
	
	private void MoveBackwardLeft ( ref float timeToMove ) {
		playerUnits.Sort( BackwardLeftComparer );
		MoveSelection( new Vector3(-1, 0, -1), ref timeToMove );
	}
	
	private void MoveBackwardRight ( ref float timeToMove ) {
		playerUnits.Sort( BackwardRightComparer );
		MoveSelection( new Vector3(1, 0, -1), ref timeToMove );
	}

	private void MoveSelection(Vector3 direction, ref float timeToMove){
        // In tactic mode a unit moves only if its planned offset stays within one cell of its
        // start. Its action records the new position, which recolours it. Captured units never
        // move.
        if (isTacticState) {
            foreach( Unit unit in playerUnits ) {
                TacticAction action = TacticActionGetFor(unit);
                if (!unit.isCapture && action.CheckDirection(direction)) {
                    // The turn lasts as long as the slowest unit's move animation.
                    timeToMove = Mathf.Max(timeToMove, unit.Move(direction));
                    action.targetPos = unit.transform.position;
                }
            }
            DescrMonoBeh.RemoveDescription();
        } else {
            foreach( Unit unit in playerUnits ) {
                if (!unit.isCapture)
                    timeToMove = Mathf.Max(timeToMove, unit.Move(direction));
            }
        }

        // Zero means no unit moved. A refused forward move, with the front row and the engine rows
        // (z-1, z) both held by player units, means the column is too long, so a random complaint
        // appears above the hero.
        if (timeToMove == 0) {      // Никто не передвинулся по какой-то причине и анимации не включались!
            if (direction.z > 0 && IsPlayerInFirstLine() && !IsCanMoveEngine()) { // Нет, это не боевой строй а колбаса какая-то!
                string message  = ClientSQL.GetTranslate(noWayMessages[Random.Range(0, noWayMessages.Length)]);
                Toking newToking = Toking.CreateTokingHint(Hero.activeHero.transform.position + Vector3.up * 0.7f, new GUIContent(message));
                newToking.transform.parent = Hero.activeHero.transform.GetChild(0);
            }
        } else
            Achievements.AddAchieve("Explorer", 1); // Зачитывает достижению путёшествия.
    }

    private bool IsPlayerInFirstLine() {
        Tile item;
        for( int x = 1; x <= width; x++ ){
            // Checks the front row of the player zone, capped at the top border. With z = 10 and 5
            // zone rows this is row 14.
            item = tiles[x, Mathf.Min(height + 1, z + playerCeils - 1)];
            if( item != null && (item.team & TeamTypes.Player) > 0 && (item as Unit) && (item as Unit).isUnitDesrc )
				return(true);
		}
		return(false);
    }

	private static void StartTacticState() {      // Вход в тактический режим.
        // Re-entering reverts the plan in progress first. If tactics are locked, nothing else
        // happens.
        if (isTacticState)
            CancelTacticState();
        if (!isTacticAvailible)
            return;

        // Each session starts with an empty plan. Actions are added on first use by
        // TacticActionGetFor.
        tacticsDict = new Dictionary<Unit, TacticAction>(playerUnits.Count);
		foreach( Unit unit in playerUnits )
			unit.SetColor( tacticColor );
        isTacticState = true;
        SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
		if( GUIBigLabel.activeLabel ) {	// Убираны метки вселекни юнита
			Destroy( GUIBigLabel.activeLabel.gameObject );
		}
	}

    public static bool CheckTactisIsAvailible() {
        Achieve tactic;
        // Unlocked when the "Tactic" achievement has progress above zero; a missing achievement
        // means locked.
        if (Achievements.current.TryGetValue("Tactic", out tactic)) 
            return tactic.progress > 0;
		return false;
	}

    /// <summary>
    /// Plan of the current tactic session. Recreated by StartTacticState and read by Apply and
    /// Cancel.
    /// </summary>
    private static Dictionary<Unit, TacticAction> tacticsDict;

    /// <summary>
    /// Planned move for one unit: where it started and where it has been moved to in the plan.
    /// </summary>
    public class TacticAction {
        public Unit     unit;
        public Vector3  startPos;
        
        private Vector3 _targetPos;
        public bool     isEnabled;

        public TacticAction(Unit unit, Vector3 startPos, Vector3 newPos) {
            this.unit    = unit;
            this.startPos= startPos;

            targetPos    = newPos;
        }
        public Vector3  targetPos {
            get { return _targetPos; }
            set {
                _targetPos  = value;
                // isEnabled is true when the target equals the start, meaning no move is planned.
                // Planned units turn the "used" colour and unplanned ones stay grey.
                isEnabled   = startPos == _targetPos; // Генерация на отключение
                if (isEnabled) unit.SetColor(tacticColor);
                else unit.SetColor(tacticUsedColor);
            }
        }

        public bool CheckDirection(Vector3 dir) {
            // Allows a step only if the total offset stays within one cell on each axis; the 1.1
            // limit absorbs float error. With a planned offset (1,0), another step (1,0) gives 2
            // and is refused, while (-1,0) gives 0 and is allowed.
            Vector3 shift = _targetPos - startPos;
            if (Mathf.Abs(shift.x + dir.x) > 1.1f) {
                return false;
            }
            if (Mathf.Abs(shift.z + dir.z) > 1.1f) {
                return false;
            }
            return true;
        }

        public float Show(float showTime) {
			// A destroyed unit compares as false under Unity's overloaded check, so it contributes
			// no time.
			if( !unit ){
				return(0.0f);
			}
				
            Vector3 shift   = _targetPos - startPos;
            // Replays the planned offset as an animation lasting showTime and returns its length.
            return unit.ShowMove(shift, showTime);
        }

        public void Cancel() {
			if( !unit ){	// Events~DurgeonRats~CrazzyMiner убитый юнит
				return;
			}

            // The current cell is cleared only if this unit still owns it, so another occupant is
            // not erased.
            if (tiles[unit.x, unit.z] == unit) {
				tiles.SetValue(null, unit.x, unit.z);
			}
			unit.transform.position = startPos;
			// After the transform moves back, the unit is re-registered at the coordinates it then
			// reports. Resetting targetPos marks the plan as empty.
			tiles.SetValue(unit, unit.x, unit.z);
			targetPos	     = startPos;
		}
    }

    public static Engine.TacticAction TacticActionGetFor(Unit unit) {
        TacticAction action;
        // Created lazily, with start and target both at the unit's current position.
        if (tacticsDict.TryGetValue(unit, out action))
            return action;

        action = new TacticAction(unit, unit.transform.position, unit.transform.position);
        tacticsDict.Add(unit, action);
        return action;
	}

    private static void ApplyTacticState() {
        // Planning ends first, then every planned move plays at once. The turn waits for the
        // longest one.
        HideTacticState();
        SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);

        float timeToMove = 0;
        foreach (TacticAction action in tacticsDict.Values)
            timeToMove = Mathf.Max(timeToMove, action.Show(Global.timeToMove));

        activeObject.CalcTurn(timeToMove);
	}

    private static void CancelTacticState() {
        // Every unit with an action is returned to its start cell before colours are restored.
        foreach (TacticAction action in tacticsDict.Values)
            action.Cancel();

        HideTacticState();
        SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
    }

    private static void HideTacticState() {
        isTacticState = false;
        foreach( Unit unit in playerUnits )
            RectoreUnitColorTactic(unit);
    }

    private static void RectoreUnitColorTactic(Unit unit) {
		// Colours are set to white first, then the life tint is reapplied over that.
		unit.SetColor( Color.white );
		unit.UpdateLifeColor( );
	}
	
	#endregion

	#region Преддействия головная функция
    public void UnSafeCalcTurn(float moveTime) {
        // Ignored while planning tactics, so outside callers cannot start a turn mid-plan.
        if (!isTacticState)
            CalcTurn(moveTime);
    }

    private void CalcTurn (float moveTime) {        	// Передача хода. Расчет хода происходит в главной функции вызова
        // Hint flags reset each turn. The isAction count taken here is released only at the end of
        // SaveTurnState.
        isNeedHeal = false;
        isNeedTurnBack = false;
		isCalcInProgress = true;

		isAction ++;
		Global.SetCursor( Global.activeObj.curArrawBlocked );
		turnNumber++;										// Номер хода увеличить.

		startTurnCalcTime = Time.time;

		DescrMonoBeh.RemoveDescription();

		// Ascending z, so units at the rear move first.
		activeUnits.Sort(BackwardComparer);					// Сортировка всех юнитов для движения.
		float turnTime = moveTime;
		foreach( Unit unit in activeUnits ){				// Перемещения активных юнитов.
			turnTime = Mathf.Max(turnTime, unit.OnAIMove(unit) );
			unit.Regenerate();
		}

        // Enumerated and then cleared, so a callback added during this loop would throw on the
        // modified queue.
        foreach (ActionFunction action in onAfterUnitsMove)
            turnTime = Mathf.Max(turnTime, action());
        onAfterUnitsMove.Clear();

        UpdateEnginePosition( );							// Перемещение движка вперед если позволяет обстановка. Для этого должен больше не быть не одного юнита вражеского в первом ряду.
        // Активация тригеров.
        turnTime = Mathf.Max(turnTime, TrigerActivateByEngineMove( z, moveTime ) );

		// Each effect pushes forTime forward by the delay it needs; the total advance is added to
		// the turn time.
		float forTime = Time.time;
        foreach (TurnEffect item in turnEffects.Values)		// Похоже что произошло изменение эффектов на сцене.
            item.CalcEffect(ref forTime);
		turnTime = Mathf.Max(turnTime, forTime - Time.time);

		// Re-sorted by initiative so attacks run fastest first.
		activeUnits.Sort( InitiativeComparer );				// Сортировка юнитов по скорости для атаки.

		// Attacks start when the longest movement has finished. The cursor starts at -1 because
		// CalcNextUnitAttack increments it before use.
		TimeLine.AddPoint(Time.time + turnTime, CalcNextUnitAttack, -1);		// Обработка атаки юнитов каждого. Врзможен одновлеменный таймлайн действия, который не зависит друг от друга.
	}

	private void CalcNextUnitAttack(TimePoint timePoint){
		int deltaIndex	= 0;
		float turnTime	= timePoint.time;
		// timePoint.i is the cursor into activeUnits. When it passes the end, EndTurnCalc is
		// scheduled instead.
		timePoint.i++;
		if( timePoint.i < activeUnits.Count ){
			// Если у юнита остались две и более, сперва произвести эту атаку. Так после атаки последней стрелы в скорострельности можно двигаться дальше.
			Unit attackUnit = activeUnits[timePoint.i];

            if (attackUnit.attackNumber > 0) // Если тут ноль или меньше то атака не выполняется. Например атака только по флангу и флута нет, значит результат максимум 0. А юнит должен двигаться.
                attackUnit.Attack(out deltaIndex, ref turnTime);

			// An attack can remove units ahead of the attacker; deltaIndex reports how many. With
			// the cursor at 4 and one earlier unit removed, the attacker is found at index 3 and
			// the next pass increments to 4. If the attacker itself is gone, the cursor just moves
			// back by deltaIndex.
			int attackIndex = activeUnits.IndexOf(attackUnit, Math.Max(0, timePoint.i - deltaIndex));
			timePoint.i = attackIndex < 0 ? timePoint.i - deltaIndex : attackIndex; // Сундук убрал себя из списка: на его месте уже следующий.
			// Multi-shot units repeat: the cursor steps back so the same unit attacks again. After
			// the last shot its counter resets to attackCount.
			if( attackUnit.attackNumber > 1 ){
				attackUnit.attackNumber--;
				timePoint.i--;
			} else
				attackUnit.attackNumber = attackUnit.attackCount;

            // An attack that took no time moves straight to the next unit; otherwise the next
            // attack waits until turnTime plus the timeline's gap.
            if (turnTime == timePoint.time)
                CalcNextUnitAttack(timePoint);
            else { 
                // Добавление секунды ожидания после выстрела. 
                timePoint.time  = turnTime + TimeLine.deltaTime;
				TimeLine.AddPoint(timePoint);
            }
		}  else
			TimeLine.AddPoint( new TimePoint(Time.time, EndTurnCalc) );
	}

	private void EndTurnCalc (TimePoint timePoint) {
		// Waits a frame at a time while other blocking actions exist (above 1, because this turn
		// holds one) or timeline points remain, so the save waits for the last event.
		if( isAction > 1 ||  TimeLine.totalPoints > 0 ){		//  Нужно выждать какоето время перед тем как разрешить применить ход. Ведь иначе сейв будет до окончания последнего события.
            timePoint.time = Time.time + Time.deltaTime;
            TimeLine.AddPoint(timePoint);
            return;
        } else if (onTurnEnd.Count > 0) {
            // One callback per pass, then the checks run again, since a callback may start new
            // actions.
            onTurnEnd.Dequeue()();
            EndTurnCalc(timePoint);
        } else {
            // Only when everything has settled are cooldowns updated, tactics rechecked and the
            // state saved.
            Consumes.UpdateCallDowns();
			isTacticAvailible = CheckTactisIsAvailible();
            SaveTurnState(timePoint);

            foreach( Unit unit in playerUnits )
                isNeedHeal  |= unit.lifePart < 0.3f;
        }
	}

    private void SaveTurnState(TimePoint timePoint) {        // Сохранить состояние игры на текущий ход.
        // Same settle check, polling every half frame.
        if (isAction > 1 || TimeLine.totalPoints > 0)
        { //  Нужно выждать какоето время перед тем как разрешить применить ход. Ведь иначе сейв будет до окончания последнего события.
            timePoint.time = Time.time + Time.deltaTime / 2;
            TimeLine.AddPoint(timePoint);
            return;
        }

        // The snapshot before last is closed before the current one becomes the undo point.
        if (lastTurnStream != null) {
            lastTurnStream.Close();
            lastTurnStream.Dispose();
        }
        // A snapshot is taken only while the hero is alive.
        if (Hero.activeHero && Hero.activeHero.life > 0) {
            lastTurnStream = turnStream;
            turnStream = new MemoryStream();
            SaveToStream(turnStream);

            if (isCheckPoint) {
                isCheckPoint = false;       // if this checkpoint then turn this off.
                CheckPoint(turnStream);
            }
        }

        if (passTurns > 0) { // Пассивный ход. Без расчёта сохранения.
            passTurns--;
            // A passive turn starts here, so its CalcTurn takes an isAction count before this
            // turn's count is released below.
            UnSafeCalcTurn(0);
        }

        if (showSpeed)
            UpdateSpeedList();

        isCalcInProgress = false;
        isAction--;
        // Если уложились в минимальное время то ручное сохранение отключить до окончания минимального времени хода к примеру 0.2 сек.
        float deltaTime = Time.time - startTurnCalcTime - minTurnLength;
        if (deltaTime < 0) {
            isAction++;
            TimeLine.AddPoint(Time.time - deltaTime, (TimePoint TimePoint) => { isAction--; });
        }
    }

    public static void PassSomeTurns(int turnCount) {
        // Each call adds at most 100 turns, and negative counts add nothing.
        activeObject.passTurns += Mathf.Clamp(turnCount, 0, 100);
    }

    #endregion
	#region Вспомогательные функции -------------------------------------------

	// Для взаимодействия со скриптами дверей и лестниц. Уже доступно для других скриптов и трапны.
    public static void FreeControll() {
        // Must pair with GetControll. Input stays blocked while the count is above zero.
        isAction--;
    }
    public static void GetControll() {
        isAction++;
    }
    public static bool IsControllIsFree() {
        // True only when no timeline points and no blocking actions remain.
        return TimeLine.totalPoints == 0 && isAction == 0;
    }

	// Для добавления тригерных событий в массив.
	public static void TrigerAdd( Triger trigerToAdd, int x, int z ){
        // The first trigger is stored directly. A second one replaces it with a new container at
        // (x,0,z) holding both, and later triggers are appended to that container.
        Triger firstTriger = trigers[x, z];
        if ( firstTriger == null )
			trigers[x, z] = trigerToAdd;
        else { // При добавлении второго типа тригера. Собирать в массив.
            if (firstTriger.trigerType != TrigerTypes.Container) {
                Triger oldTrigerAdd = firstTriger;
                trigers[x, z]   = null;
                firstTriger     = new GameObject("trigerContainer") { transform = { position = new Vector3(x, 0, z) } }.AddComponent<TrigerContainer>();
				trigers[x, z]	= firstTriger;
				(firstTriger as TrigerContainer).trigerList.Add( oldTrigerAdd );
            }
			(firstTriger as TrigerContainer).trigerList.Add( trigerToAdd );
        }
	}

	// Для активации тригеров. На уровень ниже можно климировать.
    public static void TrigerActivateOn(Unit fromUnit, ref float waitTime) {
        // Uses the unit's own cell.
        TrigerActivateOn(fromUnit, fromUnit.x, fromUnit.z, ref waitTime);
    }
    /// <summary>
    /// The trigger's returned delay is added to waitTime, which the caller then uses as its total
    /// wait.
    /// </summary>
    public static void TrigerActivateOn(Unit fromUnit, int x, int z, ref float waitTime) {
        Triger cTriger   = trigers[x, z];
			if( cTriger != null )
				waitTime	+= cTriger.OnTriger( fromUnit, waitTime );
		}

	// Удаление тригера из массива. Последний тригер удаляет массив.
	public static void TrigerRemoveFromArrays( DynamicTriger triger, int x, int z){
        // From a container, the trigger is only taken out of its list and the container stays in
        // the cell. A single trigger clears the cell only if it is the one registered there.
        Triger cTriger   = trigers[x, z];
        if (cTriger is TrigerContainer) {
            (cTriger as TrigerContainer).trigerList.Remove(triger);
        } else if (triger == cTriger) {
			trigers[x, z]	= null;
		} else
            print("Error! Тригер для удаления " + triger.name + " не зарегистрирован в позиции " + x + "," + z );
	}

	// Передается тригер в функцию и из данного тригера вызывается нужная функция.
	public static Triger GetTriger( int x, int z ){
		return( trigers[x, z] );
	}

	// Активация тригеров для хода движка. Это тригеры двери и тригеры лестниц.
	private static float TrigerActivateByEngineMove ( int engineZ, float waitTime ) {
        // Only column 1 of the engine row is checked. A container activates its line triggers, and
        // a single trigger fires only if it is a horizontal-line type. The wait time is included
        // in the return, and 0 means nothing fired, which CalcTurn's Max ignores.
        Triger triger   = GetTriger( 1, engineZ );     // Активируется тригер правого ряда.
        if (triger) {
            if (triger.trigerType == TrigerTypes.Container) {
                return waitTime + (triger as TrigerContainer).ActivateLineTrigers(Hero.activeHero, waitTime);
            }
            if (triger.activationType == ActivationTypes.OnGorizontalLine) {
                return waitTime + triger.OnTriger(Hero.activeHero, waitTime);
            }
        }
		return(0);
	}

	// Для активации эффектов. Для проверки данные положения юнитов на сцене.
    public static void TurnEffectAdd(TurnEffect toAdd) {        // Добавление эффектов через обьект эффектов.
        // Names must be unique per location; a duplicate is reported and dropped.
        if (!turnEffects.ContainsKey(toAdd.name))
            turnEffects.Add(toAdd.name, toAdd);
        else
            print("Ошибка! Не могут быть на одной локации эффекты с одинаковыми именами");
	}

    public static bool TryGetEffect(string effectName, out TurnEffect effect){
        return turnEffects.TryGetValue(effectName, out effect );
    }
	#endregion

	#region Методы отвечающие за сохранения и загрузку ------------------------
    private static void InitializeLights() {
        // Copies the scene's fog, ambient and both lights into the static snapshot for a fresh
        // level.
        isFogEnabled        = RenderSettings.fog;
        dirLightColor       = activeObject.dirLight.color;
        dirLightDirection   = activeObject.dirLight.transform.localRotation;
        dirLightIntensity   = activeObject.dirLight.intensity;

        fogStart            = RenderSettings.fogStartDistance;
        fogEnd              = RenderSettings.fogEndDistance;
        fogColor            = RenderSettings.fogColor;
		
        ambientColor        = RenderSettings.ambientLight;

        lightColor          = activeObject.mainLight.color;
        lightIntesity       = activeObject.mainLight.intensity;
        lightPosition       = activeObject.mainLight.transform.localPosition;
        lightRange          = activeObject.mainLight.range;
    }

    private static void ApplyLights() {
        // Pushes the snapshot back into RenderSettings and both lights, the reverse of
        // InitializeLights.
        RenderSettings.fog              = isFogEnabled;
        RenderSettings.fogStartDistance = fogStart;
        RenderSettings.fogEndDistance   = fogEnd;
        RenderSettings.fogColor         = fogColor;
        RenderSettings.ambientLight     = ambientColor;

        activeObject.mainLight.color    = lightColor;
        activeObject.mainLight.intensity= lightIntesity;
        activeObject.mainLight.transform.localPosition = lightPosition;
        activeObject.mainLight.range    = lightRange;

        activeObject.dirLight.color     = dirLightColor;
        activeObject.dirLight.transform.localRotation = dirLightDirection;
        activeObject.dirLight.intensity = dirLightIntensity;
    }

    private static void SerializeLights(Stream stream) {
        // Writes twelve values in a fixed order. RestoreLights reads them in exactly this order,
        // so any change must be made in both.
        Serializer.SerializeBool(isFogEnabled, stream);
        Serializer.SerializeFloat(lightIntesity, stream);
        Serializer.SerializeColor(lightColor, stream);
        Serializer.SerializeVector3(lightPosition, stream);

        Serializer.SerializeFloat(fogStart, stream);
        Serializer.SerializeFloat(fogEnd, stream);
        Serializer.SerializeColor(fogColor, stream);
        Serializer.SerializeColor(ambientColor, stream);
        Serializer.SerializeFloat(lightRange, stream);

        Serializer.SerializeColor(dirLightColor, stream);
        Serializer.SerializeQuaternion(dirLightDirection, stream);
        Serializer.SerializeFloat(dirLightIntensity, stream);
    }

    private static void RestoreLights(ref int index, byte[] data) {
        // Reads the snapshot in SerializeLights order, then applies it to the scene at once.
        isFogEnabled        = Serializer.GetBool(ref index, data);
        lightIntesity       = Serializer.GetFloat(ref index, data);
        lightColor          = Serializer.GetColor(ref index, data);
        lightPosition       = Serializer.GetVector3(ref index, data);

        fogStart            = Serializer.GetFloat(ref index, data);
        fogEnd              = Serializer.GetFloat(ref index, data);
        fogColor            = Serializer.GetColor(ref index, data);
        ambientColor        = Serializer.GetColor(ref index, data);
        lightRange          = Serializer.GetFloat(ref index, data);

        dirLightColor       = Serializer.GetColor(ref index, data);
        dirLightDirection   = Serializer.GetQuaternion(ref index, data);
        dirLightIntensity   = Serializer.GetFloat(ref index, data);

		ApplyLights();
	}

	private static void SaveGame (){
		// Debug quick save of the live state to the profile's save.dat.
		Stream fileWriter = File.Create(MenuLoad.savePath + Global.profile + "/save.dat");
		SaveToStream( fileWriter );
		fileWriter.Close();

		GUIBigLabel.Show( lng_SAVING );
	}
	
	// Точка сохранения для быстрого продолжения игры
	public static void CheckPoint (MemoryStream fromStream){
        // The snapshot is written to check.dat and then copied over save.dat, so both hold the
        // checkpoint.
        Stream fileWriter = File.Create(MenuLoad.savePath + Global.profile + "/check.dat");
        fileWriter.Write(fromStream.ToArray(), 0, (int)fromStream.Length);
        fileWriter.Close();
        File.Copy(MenuLoad.savePath + Global.profile + "/check.dat", MenuLoad.savePath + Global.profile + "/save.dat", true);
        GUIBigLabel.Show(lng_CHECKPOINT);
	}

    public static void SaveCurrent() {
        // Writes the latest turn snapshot to save.dat. Does nothing before the first turn has been
        // saved.
        if (turnStream != null) {
            Stream fileWriter = File.Create(MenuLoad.savePath + Global.profile + "/save.dat");
            fileWriter.Write(turnStream.ToArray(), 0, (int)turnStream.Length);
            fileWriter.Close();
        }
    }

	private static void SaveToStream(Stream stream) {
		// Header order: version, level name, engine offset, music name, ambience name,
		// difficulty-menu flag. Turn saves always write false for the flag and include enemies.
		// GetProgressFromFile and OnGameLoad rely on this order.
		Serializer.SerializeString(Global.saveVersion.ToString(), stream);							// Сохранение версиии сохранения
		Serializer.SerializeString(Application.loadedLevelName, stream); 							// Сохранение название уровня.
		Serializer.SerializeVector3(activeObject.transform.position - startPosition, stream); 		// Сохранение смещения движка.
		Serializer.SerializeString(SoundMaster.activeObj.MusicSource.clip.name, stream);			// Сохранение названия фоновой музыки
		Serializer.SerializeString(SoundMaster.activeObj.AmbienceSource.clip.name, stream); 		// Сохранение названия фонового шума.
        Serializer.SerializeBool(false, stream);
        SaveStandartParams(stream, true);
	}

    private static void SaveStandartParams(Stream stream, bool isSaveEnemy) {
        // Body order: difficulty, forwardTurnNumber, boss flag, lights, units, souls, consumables,
        // hero items, triggers, effects, complex effects. OnGameLoad reads it back in the same
        // order.
        Serializer.SerializeInt((int)Global.difficultLevel, stream);								// Сохранение сложности игры.
        Serializer.SerializeInt( forwardTurnNumber, stream );										// Сохранение количества сдвинутых ходов вперед.
        Serializer.SerializeBool( isBoss, stream );													// Сохранение статуса приза.
        SerializeLights(stream);

        if (isSaveEnemy) {
            Serializer.SerializeInt(activeUnits.Count, stream);											// Сохранение колличества юнитов1
            foreach (Unit unit in activeUnits) {														// Перебор юнитов и их сохранение.
                if (unit)
                    Serializer.SerializeUnit(unit, stream);
                else
                    Debug.LogWarning("Engine.SaveStandartParams: Error! You try to save destroyed unit.");
            }
        } else {
            // Without enemies, players are re-placed in rows of playerCount+1 starting at the
            // engine row. For 5 players, playerCount is 2, startX is 7, and the slots are (5,z),
            // (6,z), (7,z), then (5,z+1), (6,z+1); the lowest formation score takes the first
            // slot.
            Serializer.SerializeInt(playerUnits.Count, stream);                                         // Сохраняю игроков, но сначала сортирую их по простоте смертности.
            int playerCount = playerUnits.Count / 2;
            int startX = 6 + playerCount / 2;
            int curX = startX - playerCount;
            int curZ = activeObject.z;
            playerUnits.Sort(playerFormationComparer);
            foreach (Unit unit in playerUnits) {
                if (unit) {
                    Serializer.SerializeUnit(unit, stream, new Vector3(curX, 0, curZ));
                    curX++;
                    if (curX > startX) {
                        curZ++;
                        curX = startX - playerCount;
                    }
                } else
                    Debug.LogWarning("Engine.SaveStandartParams: Error! You try to save destroyed unit.");
            }
        }

        Serializer.SerializeInt( activeSouls.Count, stream );
        foreach( FireOfSoul flame in activeSouls )
            Serializer.SerializeInt( flame.regenForwardPos, stream );

        Consumes.Serialize( stream );																// Сохранение колличества потребляемых предметов и их типа.
        Hero.activeHero.SaveUsedItems( stream );													// Сохранение колличества эффективных вычислительных артефактов.

        // A zero placeholder is written first and overwritten with the real count afterwards. This
        // requires a seekable stream, which both MemoryStream and the file stream are.
        long lastStreamPosition = stream.Position;													// Запись колличества тригеров.
        Serializer.SerializeInt(0, stream);															// При обработки каждого тригера проверка активен ли он и только тогда сохранить.
        int totalTrigers = 0;
        // Only triggers in rows max(1,z-3) through min(height, that + 26) are saved, scanned from
        // column width down to 1. Each Serialize returns how many records it wrote.
        int startRectPos = Mathf.Max(1, activeObject.z - 3);
        int endRectPos = Mathf.Min(activeObject.height, startRectPos + 26);
        Triger curTriger;
        for (int x = activeObject.width; x >= 1; x--)
            for (int y = startRectPos; y <= endRectPos; y++) {
                curTriger = trigers[x, y];
                if (curTriger != null)
                    totalTrigers += curTriger.Serialize(x, y, stream);
            }
        long curStreamPosition = stream.Position;													// Сохранение колличества активных тригеров.
        stream.Position = lastStreamPosition;
        Serializer.SerializeInt(totalTrigers, stream);
        stream.Position = curStreamPosition;

        Serializer.SerializeInt( turnEffects.Count, stream );			 							// Сохранение количества эффектов.
        foreach( TurnEffect effect in turnEffects.Values )
            effect.Serialize(stream);
        EffectManager.instance.Save(stream);														// Запись сложных эффектов.
    }

    // Сохранение текущей игры как уровня, с возможностью заново начать чтение уровня.
    public static void SaveToLevel( LevelTypes level, bool isMenuDifficult, string musicName, string ambienceName ) {
        // Enemies are saved only when no difficulty menu will be shown, and the save is never
        // checkpoint-only.
        SaveToLevel(level, isMenuDifficult, musicName, ambienceName, !isMenuDifficult, false);
    }
    public static void SaveToLevel(LevelTypes level, bool isMenuDifficult, string musicName, string ambienceName, bool isSaveEnemies, bool isSaveToCheckPointOnly ){
		// Writes a level-start header with an explicit level name and zero engine offset, then the
		// body.
		Stream fileWriter = File.Create(MenuLoad.savePath + Global.profile + "/save.dat");
		Serializer.SerializeString(Global.saveVersion.ToString(), fileWriter); 							// Сохранение версиии сохранения
		Serializer.SerializeString(level.ToString(), fileWriter); 										// Сохранение название уровня.
		Serializer.SerializeVector3(Vector3.zero, fileWriter); 											// Сохранение смещения движка.
		Serializer.SerializeString(musicName, fileWriter);												// Сохранение названия фоновой музыки
		Serializer.SerializeString(ambienceName, fileWriter); 											// Сохранение названия фонового шума.
		Serializer.SerializeBool( isMenuDifficult, fileWriter );											// Есть или нет меню выбора сложности.
        SaveStandartParams(fileWriter, isSaveEnemies);
		fileWriter.Close();

        // Если мы грузим быстрый сейв то и цель - контрольная точка. Иначе новый уровень.
        if (isSaveToCheckPointOnly) {
            File.Copy(MenuLoad.savePath + Global.profile + "/save.dat", MenuLoad.savePath + Global.profile + "/check.dat", true);
        } else {
            File.Copy(MenuLoad.savePath + Global.profile + "/save.dat", MenuLoad.savePath + Global.profile + "/levelStart.dat", true);
            if( isMenuDifficult )
                File.Copy(MenuLoad.savePath + Global.profile + "/save.dat", MenuLoad.savePath + Global.profile + "/chapter.dat", true);
        }
	}
    public static void DoNotLoadFromStream() {
        isLevelWasLoaded = false;      // Поскольку это загрузка, пусть и меню то данный параметр игнорируется. Что бы при перезапуске меню данно сообщение уже не проходило.
    }

	// получить значение об ифнормации старотовой точки или контрольной.
	public static int GetProgressFromFile( string file ){
		// Reads the header up to forwardTurnNumber and returns it. Returns -1 for an out-of-range
		// version or for any read or parse failure.
		int progress = -1;
		try {
			byte[] data = File.ReadAllBytes( file );
			int index = 0;				// Обработка версии сохранения! Если неверная версия удаление файла сохранения.
			string saveVer = Serializer.GetString(ref index, data);
			float saveVers = float.Parse(saveVer);

			// Versions are accepted from startVersion to saveVersion inclusive.
			if( saveVers < Global.startVersion || Global.saveVersion < saveVers ) {
				print("Error! The save game version is incorrect.");
				return(-1);
			}

			Serializer.GetString(ref index, data); 							// level.ToString()
			Serializer.GetVector3(ref index, data); 						// activeObject.transform.position - startPosition

			Serializer.GetString(ref index, data); 							// musicName
			Serializer.GetString(ref index, data);							// ambienceName
			Serializer.GetBool(ref index, data);							// Есть или нет меню выбора сложности.
			Serializer.GetInt(ref index, data); 							// Сохранение сложности игры.
			progress = Serializer.GetInt(ref index, data); 					// Сохранение количества сдвинутых ходов вперед.
		} catch( Exception ex ) {
			print("Can't load game! " + ex.Message);
			return(-1);
		}

		return progress;
	}
	
	public static bool LoadLast(){			// Загрузка последнего сейва.
        try {
            // A missing or unreadable file reports false without touching the current game.
            data = File.ReadAllBytes(MenuLoad.savePath + Global.profile + "/save.dat");
        } catch (Exception ex) {
            print("Can't load game! " + ex.Message);
            return false;
        }
        return LoadGame();
	}

    public static void UndoTurn() {
        // Loads the snapshot of the turn before the latest one. Does nothing until two turns have
        // been saved.
        if (lastTurnStream != null)
            LoadFrom(lastTurnStream);
    }

	public static bool LoadFrom( string fileName ){
		try {
			data = File.ReadAllBytes( fileName );
		} catch( Exception ex ) {
			print("Can't load game! " + ex.Message);
			return false;
		}
		return LoadGame();
	}

	public static void LoadFrom ( MemoryStream stream ) {
		// The result of LoadGame is ignored, so a rejected version fails silently apart from its
		// log line.
		data = stream.ToArray();
		LoadGame( );
	}
	
	private static bool LoadGame (){		// Обработка загрузки игры.
		// Cleared first so a rejected file leaves no pending load. When the version passes,
		// control is held and the scene reload starts as a coroutine on Global.activeObj.
		isLevelWasLoaded = false;
		int index = 0;				// Обработка версии сохранения! Если неверная версия удаление файла сохранения.
		string saveVer = Serializer.GetString(ref index, data);
		float saveVers = float.Parse(saveVer);

		if( saveVers < Global.startVersion || Global.saveVersion < saveVers ) {
			print("Error! The save game version is incorrect.");
			return(false);
		}
		versionSaveLoaded = saveVers;
		isLevelWasLoaded = true;
		GetControll();

        Global.activeObj.StartCoroutine(LoadAfterLabelShow(index));

        return true;
	}

	private static IEnumerator LoadAfterLabelShow( int index ){
        // After the label and the optional fade-in, the cursor resets. The next string in data,
        // the level name, picks the scene to load.
        GUIBigLabel.Show(0, ClientSQL.GetTranslate("Загрузка"), false);

		if( isShowFadeIn ){
			FadeOutIn fadeEffect	= Instantiate(Defaults.instance.fadeEffect) as FadeOutIn;
			fadeEffect.isPlayOut	= false;
			yield return new WaitForSeconds( fadeEffect.playTime );
		} else
            isShowFadeIn = true;

		Global.SetCursor( Global.activeObj.curArrow );
		Application.LoadLevel( Serializer.GetString( ref index, data ) );
	}

	private static void OnGameLoad(TimePoint timePoint){			// Обработка загрузки игры
		// Runs in the reloaded scene as the first timeline point and parses data again from the
		// start.
		if( !isLevelWasLoaded )
			return;
		int index = 0;				// Пропуск версии сохранения.
		Serializer.GetString(ref index, data);

		Serializer.GetString(ref index, data); // level.ToString() НЕ ИСПОЛЬЗУЕТСЯ!!!!!!!!!!!!!!!
		// The saved offset goes through MoveEngine, so the rows around the new position are
		// revealed as during play.
		activeObject.MoveEngine(Serializer.GetVector3(ref index, data)); // activeObject.transform.position - startPosition
		activeObject.StopAllCoroutines();
		CameraController.ResetCameraPosition();

		// Units the new scene spawned are removed, players first and then the rest, before the
		// saved units are created.
		for( int i = playerUnits.Count - 1; i >= 0; i-- ){
			Destroy( playerUnits[i].gameObject );
			playerUnits[i].RemoveFromArrays(false);
		}

		for( int i = activeUnits.Count - 1; i >= 0; i-- ){
			Destroy( activeUnits[i].gameObject );
			activeUnits[i].RemoveFromArrays(false);
		}

		SoundMaster.PlayMusic(Serializer.GetMusicByName(ref index, data)); // Сохранение названия фоновой музыки (чтение)
		SoundMaster.PlayAmbience(Serializer.GetMusicByName(ref index, data)); // Сохранение названия фонового шума (чтение).
		// If the save asks for the difficulty menu and none is open yet, the menu is added and the
		// stored difficulty is read only to skip it.
		if( Serializer.GetBool(ref index, data) && !isShowMenuDifficult ){	// Есть или нет меню выбора сложности.
			activeObject.gameObject.AddComponent<MenuDifficult>();
			Serializer.GetInt(ref index, data);									// Сохранение сложности игры (чтение).
		} else
			Global.difficultLevel = (DifficultTypes) Serializer.GetInt(ref index, data);	// Сохранение сложности игры (чтение).

		isShowMenuDifficult = false;
		forwardTurnNumber = Serializer.GetInt(ref index, data);							// Сохранение количества сдвинутых ходов вперед.
		isBoss			= Serializer.GetBool(ref index, data);								// Сохранение статуса приза.

        RestoreLights(ref index, data);

		int unitCount	= Serializer.GetInt(ref index, data);					// Сохранение колличества юнитов (чтение).
		for( ; unitCount > 0; unitCount-- )
			Serializer.GetUnit(ref index, data);

		foreach( FireOfSoul fireSoul in activeSouls )
			fireSoul.Destroy();
		activeSouls.Clear();
		unitCount	= Serializer.GetInt(ref index, data);
		for( ; unitCount > 0; unitCount-- )
			activeSouls.Add(new FireOfSoul(Serializer.GetInt(ref index, data)));
			
		Consumes.LoadConsumes( ref index, data );					// Сохранение колличества потребляемых предметов и их типа (чтение).
		Hero.activeHero.LoadUsedItems( ref index, data );			// Сохранение колличества эффективных вычислительных артефактов.
		int totalTrigers = Serializer.GetInt(ref index, data);		// Сохранение действующих тригеров.
		Triger curTriger;
		// This uses the same trigger window as SaveStandartParams. The scene's triggers there are
		// deleted, then the saved ones are recreated.
		int startRectPos = Mathf.Max(1, activeObject.z - 3);
		int endRectPos = Mathf.Min(activeObject.height, startRectPos + 26);
		for( int x = activeObject.width; x >= 1; x-- )
			for( int y = startRectPos; y <= endRectPos; y++ ){
				curTriger	= trigers[x, y];
				if( curTriger != null  )
					curTriger.Delete();
			}
		for( ; totalTrigers > 0; totalTrigers-- )
			Serializer.GetTriger( ref index, data );

		totalTrigers = Serializer.GetInt(ref index, data);			// Сохранение количества эффектов.
		for( ; totalTrigers > 0; totalTrigers-- )
			Serializer.UpdateEffect( ref index, data );				// Создание нового эффекта.

		EffectManager.instance.Load(ref index, data);				// Загрузка сложных эффектов.
		// The loaded bytes become both the current and the previous snapshot, so an immediate undo
		// returns to the loaded state.
		turnStream = new MemoryStream(data);
        lastTurnStream = turnStream;

        GUIBigLabel.Show(0, ClientSQL.GetTranslate(Application.loadedLevelName), false);
	}
	#endregion ----------------------------------------------------------------
}
